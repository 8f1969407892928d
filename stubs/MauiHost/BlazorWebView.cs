// Stands in for Microsoft.AspNetCore.Components.WebView.Maui (BlazorWebView, RootComponent,
// AddMauiBlazorWebView): the MAUI control that shows Blazor components in a native web view.
// Here it only holds what the page declares; BrowserHost serves it to a browser.
using Microsoft.AspNetCore.Components.WebView.Maui;
using Microsoft.Maui.Controls;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2021/maui", "Microsoft.AspNetCore.Components.WebView.Maui")]

namespace Microsoft.AspNetCore.Components.WebView.Maui
{
    /// <summary>A view that renders its root components into the web view (here: the browser page).</summary>
    public class BlazorWebView : View
    {
        /// <summary>The page, relative to the app's files, that the components are rendered into.</summary>
        public string? HostPage { get; set; }

        public IList<RootComponent> RootComponents { get; } = new List<RootComponent>();

        /// <summary>Raised once a web view exists for this control: here for each page that connects.</summary>
        public event EventHandler<BlazorWebViewInitializedEventArgs>? BlazorWebViewInitialized;

        internal void OnInitialized(BlazorWebViewInitializedEventArgs e) => BlazorWebViewInitialized?.Invoke(this, e);
    }

    /// <summary>A component rendered at the element that <see cref="Selector"/> names.</summary>
    public class RootComponent
    {
        public string? Selector { get; set; }
        public Type? ComponentType { get; set; }
        public IDictionary<string, object?>? Parameters { get; set; }
    }

    public class BlazorWebViewInitializedEventArgs : EventArgs
    {
        /// <summary>The web view the page lives in.</summary>
        public Microsoft.UI.Xaml.Controls.WebView2 WebView { get; internal set; } = null!;
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class BlazorWebViewServiceCollectionExtensions
    {
        /// <summary>Registers the Blazor web view services (the real ones of Microsoft.AspNetCore.Components.WebView).</summary>
        public static IServiceCollection AddMauiBlazorWebView(this IServiceCollection services)
            => services.AddBlazorWebView();
    }
}
