/*
 * Shows a modal update prompt whenever UpdateService reports an available update, except on routes
 * starting with "pos" and for a version the user put off with Later. It subscribes to the
 * service's Changed event and to navigation changes to re-render, starts a check after the first
 * render, and unsubscribes on dispose. The dialog body depends on the service state: a progress
 * bar while downloading, a spinner while installing, and otherwise the update button. A
 * non-mandatory update also gets a Later button.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class UpdateGate : ComponentBase, IDisposable
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private UpdateService Updates { get; set; } = default!;

    /// <summary>
    /// Held only in this component instance. Because it is compared with the version, a newer
    /// update shows the prompt again even after Later.
    /// </summary>
    private string? _later; // version the user dismissed

    /// <summary>
    /// The path check is a case-insensitive prefix on the base-relative path, so "POS/sale" hides
    /// the gate.
    /// </summary>
    private bool Show =>
        Updates.Update is { } u && _later != u.Version &&
        !Nav.ToBaseRelativePath(Nav.Uri).StartsWith("pos", StringComparison.OrdinalIgnoreCase);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Reads Update again to get a non-null local for the dialog body.
        if (!Show || Updates.Update is not { } u) return;

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "update-gate");
        builder.AddAttribute(2, "role", "dialog");
        builder.AddAttribute(3, "aria-modal", "true");
        builder.AddAttribute(4, "aria-label", "Update available");

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "update-card");
        builder.AddMarkupContent(7, "<img class=\"logo-img\" src=\"logo.png\" alt> ");

        builder.OpenElement(8, "h2");
        builder.AddContent(9, u.Mandatory ? "Update required" : "Update available");
        builder.CloseElement();
        builder.AddMarkupContent(10, " ");

        builder.OpenElement(11, "p");
        builder.AddAttribute(12, "class", "muted");
        builder.AddContent(13, "Version ");
        builder.AddContent(14, u.Version);
        builder.AddContent(15, " is ready. You have ");
        builder.AddContent(16, UpdateService.CurrentVersion);
        builder.AddContent(17, ".");
        builder.CloseElement();

        // The notes list is omitted when there are no notes.
        if (u.Notes.Length != 0)
        {
            builder.OpenElement(18, "ul");
            builder.AddAttribute(19, "class", "update-notes");
            foreach (var note in u.Notes)
            {
                builder.OpenElement(20, "li");
                builder.AddContent(21, note);
                builder.CloseElement();
            }
            builder.CloseElement();
        }

        if (Updates.Message is { } message)
        {
            builder.OpenElement(22, "div");
            // The banner is styled as an error only in the Failed state and as info otherwise.
            builder.AddAttribute(23, "class", "banner " + (Updates.State == UpdateState.Failed ? "err" : "info") + " mb");
            builder.OpenComponent<Icon>(24);
            builder.AddComponentParameter(25, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(26, "span");
            builder.AddContent(27, message);
            builder.CloseElement();
            builder.CloseElement();
        }

        if (Updates.State == UpdateState.Downloading)
        {
            // Progress is read as a fraction and truncated, so 0.456 renders as 45%.
            var percent = (int)(Updates.Progress * 100d);
            builder.OpenElement(28, "div");
            builder.AddAttribute(29, "class", "progress");
            builder.OpenElement(30, "i");
            builder.AddAttribute(31, "style", "width:" + percent + "%");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(32, " ");
            builder.OpenElement(33, "p");
            builder.AddAttribute(34, "class", "muted small mt-s");
            builder.AddMarkupContent(35, "Downloading… ");
            builder.AddContent(36, percent);
            builder.AddContent(37, "%");
            builder.CloseElement();
        }
        else if (Updates.State == UpdateState.Installing)
        {
            builder.AddMarkupContent(38, "<div class=\"row\" style=\"justify-content:center\"><span class=\"spinner dark sm\"></span><span>Installing…</span></div>");
        }
        else
        {
            builder.OpenElement(39, "button");
            builder.AddAttribute(40, "class", "btn btn-primary btn-block");
            // The button appears only outside the Downloading and Installing states, so it cannot
            // be pressed while those run.
            builder.AddAttribute(41, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Updates.DownloadAndInstallAsync));
            builder.OpenComponent<Icon>(42);
            builder.AddComponentParameter(43, "Name", "download");
            builder.CloseComponent();
            builder.AddContent(44, " Update now");
            // Integer division by 1048576 bytes per MiB rounds down: 5,000,000 bytes shows " (4
            // MB)", and a size under 1 MiB shows " (0 MB)".
            builder.AddContent(45, u.SizeBytes > 0 ? $" ({u.SizeBytes / 1048576} MB)" : "");
            builder.CloseElement();

            // A mandatory update offers no way to dismiss it, so the gate stays on every non-pos
            // route.
            if (!u.Mandatory)
            {
                builder.OpenElement(46, "button");
                builder.AddAttribute(47, "class", "btn btn-ghost btn-block mt-s");
                // Setting _later makes Show false, and the EventCallback re-renders the component
                // after the handler runs.
                builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _later = u.Version));
                builder.AddContent(49, "Later");
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        // Both handlers are removed in Dispose, so the service and navigation stop calling into
        // this component after it is gone.
        Updates.Changed += Refresh;
        Nav.LocationChanged += OnLocation;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // The check runs once after the first render, and its result arrives through the Changed
        // event.
        if (firstRender) await Updates.CheckAsync();
    }

    /// <summary>
    /// InvokeAsync moves the re-render onto the renderer's context, so Changed can be raised from
    /// any thread.
    /// </summary>
    private void Refresh() => InvokeAsync(StateHasChanged);
    /// <summary>
    /// Every route change re-evaluates Show, so the gate hides on pos routes and returns when the
    /// user leaves them.
    /// </summary>
    private void OnLocation(object? sender, Microsoft.AspNetCore.Components.Routing.LocationChangedEventArgs e) => Refresh();

    public void Dispose()
    {
        Updates.Changed -= Refresh;
        Nav.LocationChanged -= OnLocation;
    }
}
