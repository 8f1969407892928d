/*
 * Builds the "More" screen by hand as a Blazor render tree: profile card, shortcuts, access
 * summary, entity grid, banking links, theme picker, app actions and a version footer.
 * BuildRenderTree calls one helper per section, and each helper wraps its output in its own region
 * so its sequence numbers can restart at 0. Sections gated by Access.Can are simply skipped. Click
 * handlers are created with this component as receiver, so the page re-renders after they run. The
 * theme is read from JavaScript after the first render and written back to both JavaScript and the
 * MAUI application, while the _exporting and _checking flags disable their rows and swap their
 * subtitles while work is in flight.
 */
namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages;

using System;
using System.Linq;
using System.Threading.Tasks;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;

[Route("/more")]
public class More : ComponentBase
{
    /// <summary>
    /// Makes a button look like a full-width card: it fills the row, left-aligns its text and
    /// inherits the text colour instead of the button default.
    /// </summary>
    private const string ShortcutStyle = "width:100%;text-align:left;cursor:pointer;color:inherit";
    private const string TileStyle = "width:40px;height:40px;border-radius:12px;display:grid;place-items:center";

    /// <summary>
    /// Each Area key is passed to Access.Shows and Access.State; array order is the display order
    /// of the access list.
    /// </summary>
    private static readonly (string Title, string Area)[] Areas =
    {
        ("Sales", "sales"),
        ("Purchases", "purchases"),
        ("Payments", "payments"),
        ("Banking", "banking"),
        ("Reports", "reports"),
        ("Business insights", "reports-bi"),
        ("Products and stock", "product"),
    };

    /// <summary>
    /// Value is what dpTheme stores and what _theme is compared against; Label and Icon only affect
    /// the button face.
    /// </summary>
    private static readonly (string Value, string Label, string Icon)[] Themes =
    {
        ("light", "Day", "sun"),
        ("dark", "Night", "moon"),
        ("system", "Auto", "settings"),
    };

    /// <summary>
    /// Starts as "system" so the Auto button is highlighted until the stored value arrives in
    /// OnAfterRenderAsync.
    /// </summary>
    private string _theme = "system";
    /// <summary>
    /// True only while ExportAll is running; it disables the export row, swaps its subtitle and
    /// stops a second export from starting.
    /// </summary>
    private bool _exporting;
    private bool _checking;

    [Inject] private ToastService Toasts { get; set; }
    [Inject] private IJSRuntime Js { get; set; }
    [Inject] private UpdateService Updates { get; set; }
    [Inject] private ShareService Share { get; set; }
    [Inject] private IApiClient Api { get; set; }
    [Inject] private NavigationManager Nav { get; set; }
    [Inject] private AccessService Access { get; set; }
    [Inject] private LookupService Lookups { get; set; }
    [Inject] private DialogService Dialogs { get; set; }
    [Inject] private AuthService Auth { get; set; }

    /// <summary>
    /// Sequence numbers here are fixed per call site, and a skipped conditional section keeps its
    /// number, so the diff can match unchanged parts between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(0, "More")));
        builder.CloseComponent();

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "page");

        builder.OpenComponent<PageHeader>(4);
        builder.AddComponentParameter(5, "Title", "More");
        builder.AddComponentParameter(6, "ShowBack", false);
        builder.CloseComponent();

        RenderProfile(builder, 7);

        // A null CompanyName falls back to "No company"; the switch=1 query sends the user to the
        // company page in switch mode.
        RenderShortcut(builder, 8, "/company?switch=1", "c1", "building",
            Auth.CompanyName ?? "No company", "Active company · tap to switch", "repeat");

        // The BI and setup shortcuts appear only when Access.Can allows the matching area.
        if (Access.Can("reports-bi"))
            RenderShortcut(builder, 9, "/reports?group=bi", "c4", "pie",
                "BI reports", "38 analytics reports", "chevron-right");

        if (Access.Can("company-setup"))
            RenderShortcut(builder, 10, "/setup", "c3", "settings",
                "Company setup", "Onboarding, organization, domains, data import", "chevron-right");

        RenderSectionTitle(builder, 11, "Your access");
        RenderAccess(builder, 12);

        RenderSectionTitle(builder, 13, "Entities");
        RenderEntities(builder, 14);

        // The banking section title and its list are gated together, so RenderBanking itself does
        // no access check.
        if (Access.Can("banking"))
        {
            RenderSectionTitle(builder, 15, "Banking");
            RenderBanking(builder, 16);
        }

        RenderSectionTitle(builder, 17, "Appearance");
        RenderThemePicker(builder, 18);

        RenderSectionTitle(builder, 19, "App");
        RenderAppActions(builder, 20);

        builder.OpenElement(21, "p");
        builder.AddAttribute(22, "class", "muted small");
        builder.AddAttribute(23, "style", "text-align:center;margin-top:18px");
        builder.AddContent(24, "GalvoTro Accounting v");
        // The footer and the update row both read the same static CurrentVersion, so they always
        // show the same number.
        builder.AddContent(25, UpdateService.CurrentVersion);
        builder.CloseElement();

        builder.CloseElement();
    }

    private void RenderProfile(RenderTreeBuilder builder, int sequence)
    {
        // The region gives this helper its own sequence space, so its inner numbers starting at 0
        // don't clash with the caller's numbers.
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card pad row");

        builder.OpenElement(2, "span");
        builder.AddAttribute(3, "class", "avatar");
        builder.AddAttribute(4, "style", "width:52px;height:52px;font-size:17px");
        builder.AddContent(5, Fmt.Initials(Auth.DisplayName));
        builder.CloseElement();

        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "grow");

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "bold");
        builder.AddAttribute(10, "style", "font-size:16px");
        builder.AddContent(11, Auth.DisplayName);
        builder.CloseElement();

        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "muted small");
        builder.AddContent(14, Auth.Email);
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>A full-width card that navigates somewhere, with a tinted icon tile, two lines of text and a trailing icon.</summary>
    private void RenderShortcut(RenderTreeBuilder builder, int sequence, string href, string tone, string icon,
        string title, string subtitle, string trailingIcon)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "card pad row mt");
        builder.AddAttribute(2, "style", ShortcutStyle);
        // href is captured per call, so each shortcut navigates to its own target.
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(href)));

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", "t-ic " + tone);
        builder.AddAttribute(6, "style", TileStyle);
        RenderIcon(builder, 7, icon);
        builder.CloseElement();

        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "grow");

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "bold");
        builder.AddContent(12, title);
        builder.CloseElement();

        builder.OpenElement(13, "div");
        builder.AddAttribute(14, "class", "muted small");
        builder.AddContent(15, subtitle);
        builder.CloseElement();

        builder.CloseElement();

        RenderIcon(builder, 16, trailingIcon);

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderAccess(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card list dense");

        // For example, RoleName "Accountant" with IsLookOnly true shows "Accountant (view only)";
        // when not look-only, nothing is appended.
        RenderKeyValue(builder, 2, "Role", Access.RoleName + (Access.IsLookOnly ? " (view only)" : ""));

        // Shown only when PlanEndsUtc has a value, converted from UTC to local time and formatted
        // as day, short month name and four-digit year.
        if (Access.PlanEndsUtc is DateTime planEnds)
            RenderKeyValue(builder, 3, "Plan valid to", planEnds.ToLocalTime().ToString("dd MMM yyyy"));

        // Only areas that Access.Shows allows are listed; every row reuses sequences 4 to 10,
        // which Blazor permits for repeated content inside a loop.
        foreach (var (title, area) in Areas.Where(a => Access.Shows(a.Area)))
        {
            var state = Access.State(area);
            // Locked maps to "bad", Open to "ok", and any other state, such as ReadOnly, to
            // "info".
            var tone = state switch
            {
                FeatureState.Locked => "bad",
                FeatureState.Open   => "ok",
                _                   => "info",
            };
            // Locked wins over everything; otherwise a ReadOnly area or a look-only user gives
            // "View only". So an Open area for a look-only user shows the "ok" tone with the label
            // "View only".
            var label = state == FeatureState.Locked
                ? "Locked"
                : (state == FeatureState.ReadOnly || Access.IsLookOnly) ? "View only" : "Open";

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "kv pad-x");

            builder.OpenElement(6, "span");
            builder.AddContent(7, title);
            builder.CloseElement();

            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "badge " + tone);
            builder.AddContent(10, label);
            builder.CloseElement();

            builder.CloseElement();
        }

        // Only administrators get the billing row. It opens AppConfig.BillingUrl through the MAUI
        // Launcher rather than navigating inside the app.
        if (Access.IsAdmin)
        {
            builder.OpenElement(11, "button");
            builder.AddAttribute(12, "class", "list-item");
            builder.AddAttribute(13, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, () => Launcher.Default.OpenAsync(AppConfig.BillingUrl)));

            builder.OpenElement(14, "span");
            builder.AddAttribute(15, "class", "li-body");
            builder.OpenElement(16, "span");
            builder.AddAttribute(17, "class", "li-title");
            builder.AddContent(18, "Plans and billing");
            builder.CloseElement();
            builder.CloseElement();

            RenderIcon(builder, 19, "chevron-right");

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderEntities(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mini-grid");

        // Links come from NavModel.For filtered by Access. A locked link still navigates, but it
        // gets the "locked" class and a lock icon in place of its own icon.
        foreach (var link in NavModel.For(Access, NavModel.Entities))
        {
            var locked = NavModel.Locked(Access, link);

            builder.OpenElement(2, "button");
            // An unlocked tile gets the class "mini " with a trailing space.
            builder.AddAttribute(3, "class", "mini " + (locked ? "locked" : ""));
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(link.Href)));

            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "t-ic " + link.Color);
            RenderIcon(builder, 7, locked ? "lock" : link.Icon, 18);
            builder.CloseElement();

            builder.OpenElement(8, "span");
            builder.AddContent(9, link.Title);
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderBanking(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card list");

        // Every BankingLinks entry is rendered here, with no per-link filtering.
        foreach (var link in NavModel.BankingLinks)
        {
            // Colour "c2" maps to the "ok" tone and "c3" to "warn"; any other colour leaves plain
            // "avatar ".
            var tone = link.Color == "c2" ? "ok" : link.Color == "c3" ? "warn" : "";

            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "list-item");
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(link.Href)));

            builder.OpenElement(5, "span");
            builder.AddAttribute(6, "class", "avatar " + tone);
            RenderIcon(builder, 7, link.Icon);
            builder.CloseElement();

            builder.OpenElement(8, "span");
            builder.AddAttribute(9, "class", "li-body");
            builder.OpenElement(10, "span");
            builder.AddAttribute(11, "class", "li-title");
            builder.AddContent(12, link.Title);
            builder.CloseElement();
            builder.CloseElement();

            RenderIcon(builder, 13, "chevron-right");

            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderThemePicker(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "seg");

        foreach (var (value, label, icon) in Themes)
        {
            builder.OpenElement(2, "button");
            // Only the button whose Value equals _theme gets the "active" class.
            builder.AddAttribute(3, "class", _theme == value ? "active" : "");
            // The foreach variable is fresh on each iteration, so each button's closure sets its
            // own theme value.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetThemeAsync(value)));
            RenderIcon(builder, 5, icon, 16);
            builder.AddContent(6, " ");
            builder.AddContent(7, label);
            builder.CloseElement();
        }

        builder.CloseElement();

        builder.CloseRegion();
    }

    private void RenderAppActions(RenderTreeBuilder builder, int sequence)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "card list");

        // The update row is disabled while _checking is true, and its subtitle reads "Checking…"
        // until the check finishes.
        RenderListAction(builder, 2,
            EventCallback.Factory.Create<MouseEventArgs>(this, CheckUpdate), _checking,
            "avatar", "download", "Check for updates",
            _checking ? "Checking…" : "Version " + UpdateService.CurrentVersion);

        RenderListAction(builder, 3,
            EventCallback.Factory.Create<MouseEventArgs>(this, ClearCache), false,
            "avatar", "refresh", "Refresh cached lists",
            "Reload dropdown data from the server");

        RenderListAction(builder, 4,
            EventCallback.Factory.Create<MouseEventArgs>(this, ExportAll), _exporting,
            "avatar ok", "download", "Export all company data",
            _exporting ? "Preparing the export…" : "ZIP of CSV files - company administrators only");

        // A null subtitle makes RenderListAction omit the second line, and the title style colours
        // the sign-out text with the --bad variable.
        RenderListAction(builder, 5,
            EventCallback.Factory.Create<MouseEventArgs>(this, SignOut), false,
            "avatar bad", "log-out", "Sign out",
            null, "color:var(--bad)");

        builder.CloseElement();

        builder.CloseRegion();
    }

    /// <summary>A list row with a round icon, a title and an optional subtitle line.</summary>
    private static void RenderListAction(RenderTreeBuilder builder, int sequence, EventCallback<MouseEventArgs> onClick,
        bool disabled, string avatar, string icon, string title, string subtitle, string titleStyle = null)
    {
        builder.OpenRegion(sequence);

        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "class", "list-item");
        builder.AddAttribute(2, "onclick", onClick);
        // Blazor leaves the disabled attribute out of the DOM when the value is false, so idle
        // rows stay clickable.
        builder.AddAttribute(3, "disabled", disabled);

        builder.OpenElement(4, "span");
        builder.AddAttribute(5, "class", avatar);
        RenderIcon(builder, 6, icon);
        builder.CloseElement();

        builder.OpenElement(7, "span");
        builder.AddAttribute(8, "class", "li-body");

        builder.OpenElement(9, "span");
        builder.AddAttribute(10, "class", "li-title");
        // With the default null titleStyle, Blazor omits the style attribute entirely.
        builder.AddAttribute(11, "style", titleStyle);
        builder.AddContent(12, title);
        builder.CloseElement();

        // The subtitle span is emitted only for a non-null subtitle; an empty string still renders
        // an empty line.
        if (subtitle is not null)
        {
            builder.OpenElement(13, "span");
            builder.AddAttribute(14, "class", "li-sub");
            builder.AddAttribute(15, "style", "display:block");
            builder.AddContent(16, subtitle);
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();

        builder.CloseRegion();
    }

    private static void RenderSectionTitle(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "section-title");
        builder.OpenElement(2, "span");
        builder.AddContent(3, text);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    private static void RenderKeyValue(RenderTreeBuilder builder, int sequence, string key, string value)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "kv pad-x");
        builder.OpenElement(2, "span");
        builder.AddContent(3, key);
        builder.CloseElement();
        builder.OpenElement(4, "span");
        builder.AddContent(5, value);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Size is passed only when given; otherwise the Icon component's own default size applies.
    /// </summary>
    private static void RenderIcon(RenderTreeBuilder builder, int sequence, string name, int? size = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Icon>(0);
        builder.AddComponentParameter(1, "Name", name);
        if (size is int pixels)
            builder.AddComponentParameter(2, "Size", pixels);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>Reads the stored theme so the picker reflects the current choice.</summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs only once. The StateHasChanged call is needed because a change made in
        // OnAfterRenderAsync doesn't trigger a render by itself.
        if (!firstRender) return;

        _theme = await Js.InvokeAsync<string>("dpTheme.get");
        StateHasChanged();
    }

    /// <summary>Applies and remembers the chosen theme.</summary>
    private async Task SetThemeAsync(string value)
    {
        // _theme is set before the first await, so the re-render that happens when the handler
        // yields already highlights the new choice.
        _theme = value;
        await Js.InvokeVoidAsync("dpTheme.set", value);

        // Application.Current can be null, and then only the JavaScript side is updated. "dark"
        // and "light" map directly, and "system" or any other value maps to Unspecified.
        if (Application.Current is { } app)
        {
            app.UserAppTheme = value switch
            {
                "dark"  => AppTheme.Dark,
                "light" => AppTheme.Light,
                _        => AppTheme.Unspecified,
            };
        }
    }

    /// <summary>Manual update check from the More screen, with feedback when up to date.</summary>
    private async Task CheckUpdate()
    {
        // Setting _checking before the await lets the re-render at the first yield show the
        // disabled row with "Checking…".
        _checking = true;
        await Updates.CheckAsync(force: true);
        _checking = false;

        // A null Update after a forced check means nothing newer was found, so the success toast
        // appears; when an update exists, no toast is shown here.
        if (Updates.Update is null)
            Toasts.Success("No newer version found");
    }

    /// <summary>
    /// Full company export as a zip of CSV files, handed off through the system share sheet.
    /// </summary>
    private async Task ExportAll()
    {
        // Guards against a second tap that arrives before the re-render disables the row.
        if (_exporting) return;
        _exporting = true;

        try
        {
            var bytes = await Api.GetBytesAsync("api/company-data/export");
            // A null result and an empty array are both treated as a failure and get the
            // administrator message.
            if (bytes is not { Length: > 0 })
            {
                Toasts.Error("Couldn't export. Only a company administrator can do this.");
                return;
            }

            // For example, company "Acme Ltd" becomes "Acme_Ltd_data_" plus a local yyyyMMdd_HHmm
            // stamp and ".zip". Only spaces are replaced, and a null company name becomes
            // "company".
            var name = $"{(Auth.CompanyName ?? "company").Replace(' ', '_')}_data_{DateTime.Now:yyyyMMdd_HHmm}.zip";
            // The same name string is passed as both the second and third arguments; a false
            // return is reported as a share-sheet failure.
            if (!await Share.ShareFileAsync(bytes, name, name))
                Toasts.Error("Couldn't open the share sheet.");
        }
        finally
        {
            // The finally block clears the flag on the early return, on success and on an
            // exception, so the export can be tried again.
            _exporting = false;
        }
    }

    /// <summary>Drops cached lists so they refetch from the server.</summary>
    private void ClearCache()
    {
        // Only the LookupService cache is cleared here; lists are fetched again when they are next
        // used, not now.
        Lookups.ClearCache();
        Toasts.Success("Lists will reload on next use");
    }

    private async Task SignOut()
    {
        // The method returns without doing anything unless the user confirms the danger-styled
        // dialog.
        if (!await Dialogs.ConfirmAsync("Sign out?", "You'll need to sign in again to use the app.", "Sign out", danger: true))
            return;

        await Auth.LogoutAsync();
        // forceLoad reloads the app at /login, so no component state from the signed-in session
        // survives.
        Nav.NavigateTo("/login", forceLoad: true);
    }
}
