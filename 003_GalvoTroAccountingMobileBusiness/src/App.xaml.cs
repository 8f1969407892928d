namespace GalvoTro.Accounting.Mobile.BusinessApp;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    /// <summary>One window holding the page with the app's web view.</summary>
    protected override Window CreateWindow(IActivationState? activationState)
        => new Window(new MainPage()) { Title = Services.AppConfig.AppName };
}
