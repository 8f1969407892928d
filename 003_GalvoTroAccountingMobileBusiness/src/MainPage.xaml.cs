/*
 * The page the window shows; InitializeComponent builds it from its XAML.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp;

public partial class MainPage : ContentPage
{
    public MainPage()
    {
        InitializeComponent();
    }
}
