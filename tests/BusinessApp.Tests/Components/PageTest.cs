using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Bunit;

namespace BusinessApp.Tests.Components;

/// <summary>
/// A page rendered with the app's services joined as MauiProgram joins them, talking to the fake
/// servers of <see cref="Api"/> on 127.0.0.1, signed in as an administrator of company 7.
/// </summary>
public abstract class PageTest : BunitContext
{
    protected static readonly TimeSpan Wait = TimeSpan.FromSeconds(5);
    protected AuthService Auth => Services.GetRequiredService<AuthService>();
    protected NavigationManager Nav => Services.GetRequiredService<NavigationManager>();

    protected PageTest()
    {
        Device.Reset();
        JSInterop.Mode = JSRuntimeMode.Loose;
        var s = Services;
        s.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance);
        s.AddSingleton(typeof(ILogger<>), typeof(Logger<>));
        s.AddSingleton<SessionStore>();
        s.AddSingleton(sp => new AuthService(sp.GetRequiredService<SessionStore>(), new HttpClient()));
        s.AddSingleton<AccessService>();
        s.AddSingleton<IApiClient>(sp => new ApiClient(new HttpClient(), sp.GetRequiredService<AuthService>(),
            sp.GetRequiredService<ILogger<ApiClient>>()));
        s.AddSingleton<ICustomerHttpService, CustomerHttpService>();
        s.AddSingleton<IVendorHttpService, VendorHttpService>();
        s.AddSingleton<IAccountingMastersHttpService, AccountingMastersHttpService>();
        s.AddSingleton<ICommercialHttpService, CommercialHttpService>();
        s.AddSingleton<ITaxHttpService, TaxHttpService>();
        s.AddSingleton<IOrganizationHttpService, OrganizationHttpService>();
        s.AddSingleton<ISetupWizardHttpService, SetupWizardHttpService>();
        s.AddSingleton<ISalesHttpService, SalesHttpService>();
        s.AddSingleton<IQuotationHttpService, QuotationHttpService>();
        s.AddSingleton<IPurchaseHttpService, PurchaseHttpService>();
        s.AddSingleton<IPaymentHttpService, PaymentHttpService>();
        s.AddSingleton<IBankingHttpService, BankingHttpService>();
        s.AddSingleton<IReportsHttpService, ReportsHttpService>();
        s.AddSingleton<IIntelligenceHttpService, IntelligenceHttpService>();
        s.AddSingleton<IBiDataHttpService, BiDataHttpService>();
        s.AddSingleton<IDashboardChartsHttpService, DashboardChartsHttpService>();
        s.AddSingleton<IVoucherHttpService, VoucherHttpService>();
        s.AddSingleton<IProductHttpService, ProductHttpService>();
        s.AddSingleton<IProductAttributeHttpService, ProductAttributeHttpService>();
        s.AddSingleton<IProductMediaHttpService, ProductMediaHttpService>();
        s.AddSingleton<IBrandHttpService, BrandHttpService>();
        s.AddSingleton<IStoreCollectionHttpService, StoreCollectionHttpService>();
        s.AddSingleton<IInventoryHttpService, InventoryHttpService>();
        s.AddSingleton<IExtraMastersService, ExtraMastersService>();
        s.AddSingleton<ICompanySetupHttpService, CompanySetupHttpService>();
        s.AddSingleton<IPosHttpService, PosHttpService>();
        s.AddSingleton<IUpiHttpService, UpiHttpService>();
        s.AddSingleton<ITradeApi, TradeApi>();
        s.AddSingleton<PosSettings>();
        s.AddSingleton<PosCatalog>();
        s.AddSingleton<PosOfflineQueue>();
        s.AddSingleton<ReceiptPrintService>();
        s.AddSingleton<ToastService>();
        s.AddSingleton<UpdateService>();
        s.AddSingleton<DialogService>();
        s.AddSingleton<ShareService>();
        s.AddSingleton<IDocumentOutput, DocumentOutput>();
        s.AddSingleton<ShortcutService>();
        s.AddSingleton<LookupService>();
        s.AddSingleton<EntityRegistry>();
        s.AddSingleton<DocRegistry>();
        s.AddSingleton<ReportCatalog>();
    }

    /// <summary>Clicks the first button or link reading the text, once the page shows one.</summary>
    protected static void Click<T>(IRenderedComponent<T> cut, string text, string scope = "") where T : IComponent
        => cut.WaitForAssertion(() => cut.FindAll($"{scope} button, {scope} a").First(b => b.TextContent.Contains(text)).Click(), Wait);

    /// <summary>Signs in through the app's AuthService with a company-scoped administrator token.</summary>
    protected async Task SignInAsync()
    {
        string token = Api.Jwt(new { company_id = 7, app_id = 3, role = new[] { "ACC_ADMIN" }, full_name = "Asha" });
        Api.On("POST /api/auth/login", 200, Api.Ok(new { accessToken = token, refreshToken = "r1", user = new { fullName = "Asha" } }));
        Assert.True((await Auth.LoginAsync("asha", "pw")).Success);
    }
}
