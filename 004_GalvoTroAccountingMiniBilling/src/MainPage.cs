/*
 * Once the Blazor view is initialized, its web view is handed to BillOutput's static WebView.
 */
namespace GalvoTro.Accounting.MiniBilling;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();

        blazorWebView.BlazorWebViewInitialized += (_, e) =>
            Services.BillOutput.WebView = e.WebView;
    }
}
