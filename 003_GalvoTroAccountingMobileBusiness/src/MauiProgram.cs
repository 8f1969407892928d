/*
 * Builds the app's startup container. Configuration is loaded first, then a MAUI app hosting a
 * Blazor WebView is created and every service is registered as a singleton, so each type gets one
 * shared instance for the app's lifetime. Authentication and the API client are built by factory
 * lambdas that hand each of them its own HttpClient. The remaining services are constructed by the
 * container from their constructor parameters. Nothing is instantiated here; each singleton is
 * created when it is first resolved after Build.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components.WebView.Maui;

namespace GalvoTro.Accounting.Mobile.BusinessApp;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        // AppConfig.Load runs before the builder is created, so its settings are in place before
        // any registered service can be constructed.
        AppConfig.Load();
        var builder = MauiApp.CreateBuilder();
        // The font file is registered under the alias OpenSansRegular, which is the name used to
        // refer to it elsewhere.
        builder
            .UseMauiApp<App>()
            .ConfigureFonts(fonts => fonts.AddFont("OpenSans-Regular.ttf", "OpenSansRegular"));

        builder.Services.AddMauiBlazorWebView();
        builder.Services.AddSingleton<SessionStore>();
        // This lambda runs lazily, when AuthService is first requested, so its position among the
        // registrations does not matter. The SessionStore it receives is the same instance every
        // other consumer gets.
        builder.Services.AddSingleton(sp => new AuthService(
            sp.GetRequiredService<SessionStore>(),
            new HttpClient()));
        builder.Services.AddSingleton<AccessService>();
        // ApiClient gets an HttpClient separate from AuthService's, and each lives as long as its
        // singleton. The logger is resolved from the container rather than created here.
        builder.Services.AddSingleton<IApiClient>(sp => new ApiClient(
            new HttpClient(),
            sp.GetRequiredService<AuthService>(),
            sp.GetRequiredService<Microsoft.Extensions.Logging.ILogger<ApiClient>>()));
        builder.Services.AddSingleton<ICustomerHttpService, CustomerHttpService>();
        builder.Services.AddSingleton<IVendorHttpService, VendorHttpService>();
        builder.Services.AddSingleton<IAccountingMastersHttpService, AccountingMastersHttpService>();
        builder.Services.AddSingleton<ICommercialHttpService, CommercialHttpService>();
        builder.Services.AddSingleton<ITaxHttpService, TaxHttpService>();
        builder.Services.AddSingleton<IOrganizationHttpService, OrganizationHttpService>();
        builder.Services.AddSingleton<ISetupWizardHttpService, SetupWizardHttpService>();
        builder.Services.AddSingleton<ISalesHttpService, SalesHttpService>();
        builder.Services.AddSingleton<IQuotationHttpService, QuotationHttpService>();
        builder.Services.AddSingleton<IPurchaseHttpService, PurchaseHttpService>();
        builder.Services.AddSingleton<IPaymentHttpService, PaymentHttpService>();
        builder.Services.AddSingleton<IBankingHttpService, BankingHttpService>();
        builder.Services.AddSingleton<IReportsHttpService, ReportsHttpService>();
        builder.Services.AddSingleton<IIntelligenceHttpService, IntelligenceHttpService>();
        builder.Services.AddSingleton<IBiDataHttpService, BiDataHttpService>();
        builder.Services.AddSingleton<IDashboardChartsHttpService, DashboardChartsHttpService>();
        builder.Services.AddSingleton<IVoucherHttpService, VoucherHttpService>();
        builder.Services.AddSingleton<IProductHttpService, ProductHttpService>();
        builder.Services.AddSingleton<IProductAttributeHttpService, ProductAttributeHttpService>();
        builder.Services.AddSingleton<IProductMediaHttpService, ProductMediaHttpService>();
        builder.Services.AddSingleton<IBrandHttpService, BrandHttpService>();
        builder.Services.AddSingleton<IStoreCollectionHttpService, StoreCollectionHttpService>();
        builder.Services.AddSingleton<IInventoryHttpService, InventoryHttpService>();
        builder.Services.AddSingleton<IExtraMastersService, ExtraMastersService>();
        builder.Services.AddSingleton<ICompanySetupHttpService, CompanySetupHttpService>();
        builder.Services.AddSingleton<IPosHttpService, PosHttpService>();
        builder.Services.AddSingleton<IUpiHttpService, UpiHttpService>();

        // Because these are singletons, any state these classes keep is shared by every component
        // that injects them.
        builder.Services.AddSingleton<ITradeApi, TradeApi>();
        builder.Services.AddSingleton<PosSettings>();
        builder.Services.AddSingleton<PosCatalog>();
        builder.Services.AddSingleton<PosOfflineQueue>();
        builder.Services.AddSingleton<ReceiptPrintService>();
        builder.Services.AddSingleton<ToastService>();
        builder.Services.AddSingleton<UpdateService>();
        builder.Services.AddSingleton<DialogService>();
        builder.Services.AddSingleton<ShareService>();
        builder.Services.AddSingleton<IDocumentOutput, DocumentOutput>();

        builder.Services.AddSingleton<ShortcutService>();
        builder.Services.AddSingleton<LookupService>();
        builder.Services.AddSingleton<EntityRegistry>();
        builder.Services.AddSingleton<DocRegistry>();
        builder.Services.AddSingleton<ReportCatalog>();

        // After Build the service collection is fixed, so any new registration has to be added
        // above this line.
        return builder.Build();
    }
}
