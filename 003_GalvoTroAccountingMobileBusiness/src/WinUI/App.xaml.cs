/*
 * Windows application class that loads its XAML and builds the app through
 * MauiProgram.CreateMauiApp.
 */
using Microsoft.UI.Xaml;

namespace GalvoTro.Accounting.Mobile.BusinessApp.WinUI;

public partial class App : MauiWinUIApplication
{
    public App()
    {
        this.InitializeComponent();
    }

    protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
