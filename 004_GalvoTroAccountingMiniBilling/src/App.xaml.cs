/*
 * Starts the app and opens one window showing MainPage, titled and sized 1366 by 820, and never
 * smaller than 940 by 620.
 */
namespace GalvoTro.Accounting.MiniBilling;

public partial class App : Application
{
    public App()
    {
        InitializeComponent();
    }

    protected override Window CreateWindow(IActivationState? activationState)
        => new Window(new MainPage())
        {
            Title = "GalvoTro Mini Billing",
            Width = 1366,
            Height = 820,
            MinimumWidth = 940,
            MinimumHeight = 620
        };
}
