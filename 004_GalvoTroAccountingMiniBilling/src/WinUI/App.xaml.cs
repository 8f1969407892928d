using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;

namespace GalvoTro.Accounting.MiniBilling.WinUI;

/// <summary>Provides application-specific behavior to supplement the default Application class.</summary>
public partial class App : MauiWinUIApplication
{
	/// <summary>Initializes the singleton application object. This is the first line of authored
	/// code executed, and as such is the logical equivalent of main() or WinMain().</summary>
	public App()
	{
		InitializeComponent();
		// Last-chance safety net: write uncaught exceptions to the log instead of crashing.
		UnhandledException += (_, e) =>
		{
			// Services can be null early in startup; the error is then still swallowed, just
			// unlogged.
			var fileLog = Services?.GetService<Core.FileLog>();
			fileLog?.Error("Window", e.Exception);
			// Marking it handled keeps the process alive; without this, WinUI terminates the app
			// after logging.
			e.Handled = true;
		};
	}

	/// <inheritdoc />
	protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
}
