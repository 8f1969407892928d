/*
 * Wraps every routed page in the app shell and picks one of five views from startup state: a
 * recovery screen, a loading card, the bare page, the lock screen or the full shell.
 * OnInitializedAsync subscribes to service and navigation events, then StartAsync opens the
 * database, reads the PIN and theme and calls GuardAsync, which redirects to activation or setup
 * as the licence and company record require. GuardAsync runs again on every location change. After
 * each render the theme is pushed to script, and on the first render a reference to this component
 * is handed to script so shell keys come back through OnGlobalKey. The private flags are shared
 * between these paths and BuildRenderTree, and Dispose removes every handler added in
 * OnInitializedAsync.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace GalvoTro.Accounting.MiniBilling.Components.Layout;

/// <summary>
/// The frame around every page: the left rail, the top bar, the banners
/// and the body. It also does the two jobs that need to be looked after
/// once rather than on every screen.
///
/// One, it waits for the database and checks the licence before showing
/// anything.
///
/// Two, it keeps the shell's keys working everywhere, since those are how
/// a shop person is quickest.
/// </summary>
public class MainLayout : LayoutComponentBase, IDisposable
{
    /// <summary>
    /// The framework fills these before OnInitializedAsync runs; the null! initialisers only quiet
    /// nullable warnings until then.
    /// </summary>
    [Inject] private LicenceService       Licence       { get; set; } = null!;
    [Inject] private SettingsService      Settings      { get; set; } = null!;
    [Inject] private MiniDatabase         Database      { get; set; } = null!;
    [Inject] private HealthService        Health        { get; set; } = null!;
    [Inject] private PinService           Pins          { get; set; } = null!;
    [Inject] private UpdateService        Updates       { get; set; } = null!;
    [Inject] private Autopilot            Autopilot     { get; set; } = null!;
    [Inject] private FileLog              Log           { get; set; } = null!;
    [Inject] private UiState              Ui            { get; set; } = null!;
    [Inject] private NavigationManager    Navigation    { get; set; } = null!;
    [Inject] private IJSRuntime           Js            { get; set; } = null!;

    /// <summary>
    /// Stays true until StartAsync reaches its end without an exception, so the launch lock applies
    /// at the first successful start and not on later runs.
    /// </summary>
    private bool   _first = true;
    /// <summary>
    /// False keeps the loading card up; it is set even when later start steps throw, so a failure
    /// there still lets the page render.
    /// </summary>
    private bool   _ready;
    private bool   _hasShop;
    private bool   _locked;
    private bool   _hasPin;
    /// <summary>
    /// Shows the command palette at the end of BuildShell; F1, any navigation and the palette's own
    /// close all clear it.
    /// </summary>
    private bool   _finding;
    private bool   _dark;
    private string _shop = "My shop";
    /// <summary>
    /// When set, BuildRenderTree shows only the recovery screen, the print sheets and any toast; it
    /// holds the message from a failed database start.
    /// </summary>
    private string? _problem;
    /// <summary>
    /// Looked up from the current path in GuardAsync; null gives the title "Mini Billing" and an
    /// empty subtitle.
    /// </summary>
    private NavPage? _page;

    /// <summary>
    /// Filled by the reference capture in BuildShell, so it stays null until the shell has rendered
    /// once; callers use ?. for that reason.
    /// </summary>
    private SafeBoundary? _boundary;
    /// <summary>
    /// Created on the first render, handed to script for OnGlobalKey, and disposed in Dispose.
    /// </summary>
    private DotNetObjectReference<MainLayout>? _self;

    /// <summary>How many health checks want a look.</summary>
    private int _attention =>
        Health.Last?.Items.Count(i => i.State is HealthState.Attention or HealthState.Critical) ?? 0;

    /// <summary>Up to two capital letters from the shop name, for the avatar.</summary>
    private string Initials =>
        string.Concat(_shop.Split(' ', StringSplitOptions.RemoveEmptyEntries)
                           .Take(2)
                           .Select(w => char.ToUpperInvariant(w[0])));

    /// <summary>
    /// A null result, before any check has run, gives no tone class; Attention maps to warn,
    /// Critical to bad, and any other state to good.
    /// </summary>
    private string HealthTone => Health.Last?.Worst switch
    {
        null                  => "",
        HealthState.Attention => "warn",
        HealthState.Critical  => "bad",
        _                     => "good",
    };

    /// <summary>
    /// Shares the count with the rail badge; for example three items in Attention or Critical reads
    /// "3 to see".
    /// </summary>
    private string HealthText
    {
        get
        {
            // No check has finished yet, so there is nothing to count.
            if (Health.Last == null) return "Checking";
            return _attention != 0 ? $"{_attention} to see" : "All good";
        }
    }

    /// <summary>
    /// Only Active with more than 15 days is good; at exactly 15 days it turns warn. Grace is warn,
    /// and every other state, ClockProblem included, is bad.
    /// </summary>
    private static string LicenceTone(LicenceStatus s) => s.State switch
    {
        LicenceState.Active => s.DaysLeft > 15 ? "good" : "warn",
        LicenceState.Grace  => "warn",
        _                   => "bad",
    };

    /// <summary>
    /// Active shows a day count from 30 days down, so 31 reads "Active" and 12 reads "12 days
    /// left"; at 20 days the pill is good in tone but still shows the count. States not listed read
    /// "Read only".
    /// </summary>
    private static string LicenceText(LicenceStatus s) => s.State switch
    {
        LicenceState.Active       => s.DaysLeft <= 30 ? $"{s.DaysLeft} days left" : "Active",
        LicenceState.Grace        => "Renew now",
        LicenceState.ClockProblem => "Check date",
        _                         => "Read only",
    };

    protected override async Task OnInitializedAsync()
    {
        // Attached before startup awaits, so changes raised while starting still cause a rerender;
        // each one is removed again in Dispose.
        Ui.Changed += Refresh;
        Licence.Changed += Refresh;
        Health.Changed += Refresh;
        Updates.Changed += Refresh;
        Navigation.LocationChanged += OnLocation;

        // Blazor renders once when this first yields, and with _ready still false that render is
        // the loading card.
        await StartAsync();
    }

    /// <summary>
    /// Opens the data, checks the licence and either sends the shop to set
    /// up, locks the screen, or shows a friendly problem with a way to try
    /// again. Also run by the recovery panel if starting went wrong once.
    /// </summary>
    private async Task StartAsync()
    {
        // Cleared so a retry from the recovery screen can leave it; the view changes only at the
        // StateHasChanged calls below.
        _problem = null;

        try
        {
            // A database failure is the only one that stops the start outright; RecoveryScreen's
            // OnRecovered callback runs StartAsync again.
            await Database.InitialiseAsync();
        }
        catch (Exception ex)
        {
            Log.Error("Start", ex);
            _problem = ex.Message;
            // _ready is still false here, and _problem takes precedence in BuildRenderTree, so the
            // recovery screen shows.
            StateHasChanged();
            return;
        }

        try
        {
            await Licence.TouchClockAsync();
        }
        catch (Exception ex)
        {
            // Never allowed to stop the shop opening.
            Log.Error("Clock", ex);
        }

        try
        {
            // The lock button in the top bar depends on this as well as the launch lock.
            _hasPin = await Pins.IsSetAsync();

            // Asking for the PIN every time the app opens is the point of a
            // front-desk lock. After that it stays behind the lock button in
            // the top bar until the shop wants it again.
            _locked = _first && _hasPin;

            // Only the exact value "dark" turns dark mode on; any other stored value gives light.
            string theme = await Settings.GetValueAsync("theme");
            _dark = theme == "dark";

            // Runs before _ready is set, so the first shell render already has the shop name and
            // page title, and any redirect has already been asked for.
            await GuardAsync();

            // Reached only if the PIN, theme and guard steps all succeeded.
            Autopilot.Start();
            Updates.ConfirmStarted(AppPlatform.Version);

            _ready = true;
            // Cleared only on this success path, so a start that threw keeps the launch lock for
            // the next attempt.
            _first = false;
        }
        catch (Exception ex)
        {
            Log.Error("Start", ex);
            // The message goes to the toast, and _ready is set so the screen does not stay on the
            // loading card.
            Ui.Error(ex.Message);
            _ready = true;
        }

        // Needed because StartAsync also runs from the recovery callback, and the fields above
        // change after the framework's own render points.
        StateHasChanged();
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Registers the shell key handler once, giving script a reference through which it calls
        // OnGlobalKey.
        if (firstRender)
        {
            _self = DotNetObjectReference.Create(this);
            await Js.InvokeVoidAsync("miniKeys.shell", _self);
        }

        // Keeps the page in step with the choice whenever it changes.
        await Js.InvokeVoidAsync("miniTheme", _dark);
    }

    /// <summary>Sends the shop to order, set up or the page it asked for.</summary>
    private async Task GuardAsync()
    {
        // Base-relative path with the query dropped, for example "/setup?x=1" becomes "setup" and
        // the home page becomes the empty string.
        string path = Navigation.ToBaseRelativePath(Navigation.Uri).Split('?')[0];

        Company? company = await Settings.GetCompanyAsync();
        // Whether a company record exists decides between setup and the shell; the name falls back
        // to "My shop".
        _hasShop = company != null;
        _shop = company?.CompanyName ?? "My shop";
        _page = NavCatalog.Find(path);

        _hasPin = await Pins.IsSetAsync();

        // The licence is checked first, so an unusable licence always goes to /activate even when
        // no shop exists yet. The path test avoids navigating to the page already shown, which
        // would raise LocationChanged and run this guard again.
        if (!Licence.IsUsable)
        {
            if (path != "activate") Navigation.NavigateTo("/activate");
            return;
        }

        if (!_hasShop)
        {
            if (path != "setup") Navigation.NavigateTo("/setup");
            return;
        }

        // With a usable licence and a shop, the activation and setup pages send the user home.
        if (path is "activate" or "setup") Navigation.NavigateTo("/");
    }

    /// <summary>
    /// The one key handler for the shell, called from the page script.
    /// F1 goes home; any other key it sends opens or closes the finder.
    /// </summary>
    [JSInvokable]
    public void OnGlobalKey(string key)
    {
        // Keys do nothing until start-up is done, while locked, or while the bare page is shown,
        // so the finder cannot open over activation, setup or the lock screen.
        if (!_ready || _locked || !_hasShop || !Licence.IsUsable) return;

        if (key == "F1")
        {
            _finding = false;
            // The navigation also raises LocationChanged, and OnLocation clears the finder and
            // runs the guard.
            Navigation.NavigateTo("/");
        }
        else
        {
            // Toggles, so the same key that opened the finder closes it.
            _finding = !_finding;
        }

        StateHasChanged();
    }

    private async Task ToggleTheme()
    {
        // Flipped before saving, so the rerender after this callback pushes the new theme in
        // OnAfterRenderAsync even while the save is still pending.
        _dark = !_dark;
        await Settings.SetValueAsync("theme", _dark ? "dark" : "light");
    }

    /// <summary>
    /// Routes are given without the leading slash, so an empty route goes home.
    /// </summary>
    private void Go(string route) => Navigation.NavigateTo("/" + route);

    /// <summary>
    /// Clears SafeBoundary's error so its ChildContent, the current page, renders again.
    /// </summary>
    private void Recover() => _boundary?.Recover();

    private void OnLocation(object? sender, LocationChangedEventArgs e)
    {
        // The handler is not run through the renderer, so the work is dispatched with InvokeAsync
        // and the returned task is discarded.
        _ = InvokeAsync(async () =>
        {
            _finding = false;
            // Resetting the boundary keeps an error card from one page from staying over the next.
            _boundary?.Recover();
            // Re-runs the guard so the title, subtitle and redirects match the new path.
            await GuardAsync();
            StateHasChanged();
        });
    }

    /// <summary>
    /// Service events can be raised outside the renderer; InvokeAsync moves the rerender onto its
    /// context.
    /// </summary>
    private void Refresh() => _ = InvokeAsync(StateHasChanged);

    public void Dispose()
    {
        Ui.Changed -= Refresh;
        Licence.Changed -= Refresh;
        Health.Changed -= Refresh;
        Updates.Changed -= Refresh;
        Navigation.LocationChanged -= OnLocation;
        // Releases the reference handed to script on the first render.
        _self?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Exactly one of the five views is chosen in this order; the print sheets and the toast
        // below are added after whichever one it is.
        if (_problem != null)
        {
            builder.OpenComponent<RecoveryScreen>(0);
            builder.AddComponentParameter(1, "Problem", _problem);
            builder.AddComponentParameter(2, "OnRecovered", EventCallback.Factory.Create(this, StartAsync));
            builder.CloseComponent();
        }
        else if (!_ready)
        {
            // The loading card sits in static markup because nothing in it changes.
            builder.AddMarkupContent(3, "<div class=\"loading\"><img src=\"logo.png\" alt=\"Norbeza\">Getting your shop ready…</div>");
        }
        else if (!_hasShop || !Licence.IsUsable)
        {
            // Activation and setup render without the shell; GuardAsync has already sent the user
            // to one of them.
            builder.AddContent(4, Body);
        }
        else if (_locked)
        {
            builder.OpenComponent<LockScreen>(5);
            builder.AddComponentParameter(6, "Shop", _shop);
            // The lock screen clears the flag through this callback, and the EventCallback
            // rerenders into the shell.
            builder.AddComponentParameter(7, "OnUnlocked", EventCallback.Factory.Create(this, () => { _locked = false; }));
            builder.CloseComponent();
        }
        else
        {
            BuildShell(builder);
        }

        // The print sheets are always there so printing works from any screen.
        builder.OpenComponent<BillSheet>(188);
        // Sequence numbers from 188 up continue after those BuildShell uses, since both methods
        // write into the same builder.
        builder.AddComponentParameter(189, "Bill", Ui.PrintBill);
        builder.AddComponentParameter(190, "Footer", Ui.PrintFooter);
        builder.AddComponentParameter(191, "Paper", Ui.PrintPaper);
        builder.CloseComponent();
        builder.AddMarkupContent(192, "\n");
        builder.OpenComponent<ReportSheet>(193);
        builder.AddComponentParameter(194, "Report", Ui.PrintReport);
        builder.AddComponentParameter(195, "Subtitle", Ui.PrintSubtitle);
        builder.AddComponentParameter(196, "Shop", _shop);
        builder.CloseComponent();

        // The toast appears in every view, including loading and recovery, whenever Ui holds a
        // message.
        if (Ui.Message != null)
        {
            builder.OpenElement(197, "div");
            // An error adds the error class; otherwise the class list ends with a trailing space.
            builder.AddAttribute(198, "class", "toast " + (Ui.IsError ? "error" : ""));
            builder.AddAttribute(199, "role", "status");
            builder.OpenComponent<Icon>(200);
            builder.AddComponentParameter(201, "Name", Ui.IsError ? "alert" : "check");
            builder.CloseComponent();
            builder.OpenElement(202, "span");
            builder.AddContent(203, Ui.Message);
            builder.CloseElement();
            builder.CloseElement();
        }
    }

    /// <summary>
    /// Writes the left rail and the page column, then the finder if it is open, all inside the same
    /// app-shell element.
    /// </summary>
    private void BuildShell(RenderTreeBuilder builder)
    {
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "app-shell");

        // Left rail.
        builder.OpenElement(10, "aside");
        builder.AddAttribute(11, "class", "side");
        builder.AddMarkupContent(12, "<div class=\"brand\"><img src=\"logo.png\" alt=\"Norbeza\">\n                <div><div class=\"name\">Norbeza<i>Plus</i></div>\n                    <div class=\"product\">Mini Billing</div></div></div>\n            ");

        builder.OpenElement(13, "nav");
        // GroupBy keeps the groups in the order their first page appears in NavCatalog.Pages.
        foreach (IGrouping<string, NavPage> group in NavCatalog.Pages.GroupBy(p => p.Group))
        {
            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "nav-group");
            builder.AddContent(16, group.Key);
            builder.CloseElement();

            foreach (NavPage nav in group)
            {
                builder.OpenComponent<NavLink>(17);
                builder.AddComponentParameter(18, "href", "/" + nav.Route);
                // NavLinkMatch.All marks only the exact route active; with prefix matching the
                // home link would be marked active on every page.
                builder.AddComponentParameter(19, "Match", NavLinkMatch.All);
                builder.AddComponentParameter(20, "title", nav.Title);
                // The fragment captures the loop variable; each foreach iteration has its own, so
                // every link shows its own page.
                builder.AddAttribute(21, "ChildContent", (RenderFragment)(link =>
                {
                    link.OpenComponent<Icon>(22);
                    link.AddComponentParameter(23, "Name", nav.Icon);
                    link.CloseComponent();
                    link.OpenElement(24, "span");
                    link.AddContent(25, nav.Title);
                    link.CloseElement();

                    // The empty route is home, the page OnGlobalKey sends F1 to.
                    if (nav.Route.Length == 0)
                        link.AddMarkupContent(26, "<kbd>F1</kbd>");

                    // The badge uses the same count as the top bar health pill and is left out
                    // when that count is zero.
                    if (nav.Route == "health" && _attention > 0)
                    {
                        link.OpenElement(27, "span");
                        link.AddAttribute(28, "class", "count");
                        link.AddContent(29, _attention);
                        link.CloseElement();
                    }
                }));
                builder.CloseComponent();
            }
        }
        builder.CloseElement();

        builder.AddMarkupContent(30, "\n            ");
        builder.OpenElement(31, "div");
        builder.AddAttribute(32, "class", "side-foot");
        builder.OpenElement(33, "div");
        builder.AddAttribute(34, "class", "shop-chip");
        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "avatar");
        // For example "Green Leaf Stores" gives "GL", a one-word name gives one letter, and an
        // empty name gives nothing.
        builder.AddContent(37, Initials);
        builder.CloseElement();
        builder.AddMarkupContent(38, "\n                    ");
        builder.OpenElement(39, "div");
        builder.AddAttribute(40, "class", "who grow");
        builder.OpenElement(41, "b");
        builder.AddContent(42, _shop);
        builder.CloseElement();
        builder.AddMarkupContent(43, "\n                        ");
        builder.OpenElement(44, "span");
        builder.AddAttribute(45, "class", "small muted");
        builder.AddContent(46, "v");
        // Renders as "v" followed by AppPlatform.Version.
        builder.AddContent(47, AppPlatform.Version);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // Page column: top bar, banners and the page itself.
        builder.AddMarkupContent(48, "\n\n        ");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "column");

        builder.OpenElement(51, "header");
        builder.AddAttribute(52, "class", "topbar");
        builder.OpenElement(53, "div");
        builder.AddAttribute(54, "class", "title");
        builder.OpenElement(55, "h1");
        // Falls back when the current path is not in NavCatalog.
        builder.AddContent(56, _page?.Title ?? "Mini Billing");
        builder.CloseElement();
        builder.AddMarkupContent(57, "\n                    ");
        builder.OpenElement(58, "p");
        builder.AddContent(59, _page?.Subtitle);
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(60, "\n                ");
        builder.OpenElement(61, "button");
        builder.AddAttribute(62, "type", "button");
        builder.AddAttribute(63, "class", "finder");
        // Only opens the finder; closing it is left to the palette or the keys.
        builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _finding = true; }));
        builder.OpenComponent<Icon>(65);
        builder.AddComponentParameter(66, "Name", "search");
        builder.CloseComponent();
        builder.AddMarkupContent(67, "<span>Find anything</span>");
        builder.AddMarkupContent(68, "<kbd>Ctrl K</kbd>");
        builder.CloseElement();

        // Read once so the pill tone, pill text and the licence banner below all use the same
        // status in this render.
        LicenceStatus status = Licence.Status;
        builder.OpenElement(69, "button");
        builder.AddAttribute(70, "type", "button");
        builder.AddAttribute(71, "class", "pill " + LicenceTone(status));
        builder.AddAttribute(72, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("subscription")));
        builder.OpenComponent<Icon>(73);
        builder.AddComponentParameter(74, "Name", "shield");
        builder.CloseComponent();
        builder.AddContent(75, LicenceText(status));
        builder.CloseElement();

        builder.AddMarkupContent(76, "\n                ");
        builder.OpenElement(77, "button");
        builder.AddAttribute(78, "type", "button");
        // HealthTone and HealthText read Health.Last separately from the rail badge, but all three
        // use the same counting rule.
        builder.AddAttribute(79, "class", "pill " + HealthTone);
        builder.AddAttribute(80, "title", "Health");
        builder.AddAttribute(81, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("health")));
        builder.OpenComponent<Icon>(82);
        builder.AddComponentParameter(83, "Name", "pulse");
        builder.CloseComponent();
        builder.AddContent(84, HealthText);
        builder.CloseElement();

        builder.AddMarkupContent(85, "\n                ");
        builder.OpenElement(86, "button");
        builder.AddAttribute(87, "type", "button");
        builder.AddAttribute(88, "class", "icon-btn");
        builder.AddAttribute(89, "title", "Light or dark");
        // ToggleTheme saves the choice; the icon shows the mode a click would switch to.
        builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleTheme));
        builder.OpenComponent<Icon>(91);
        builder.AddComponentParameter(92, "Name", _dark ? "sun" : "moon");
        builder.CloseComponent();
        builder.CloseElement();

        builder.AddMarkupContent(93, "\n                ");
        builder.OpenElement(94, "button");
        builder.AddAttribute(95, "type", "button");
        // A second search button, visible through the phone-only class, with the same action as
        // the finder bar.
        builder.AddAttribute(96, "class", "icon-btn phone-only");
        builder.AddAttribute(97, "title", "Find");
        builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _finding = true; }));
        builder.OpenComponent<Icon>(99);
        builder.AddComponentParameter(100, "Name", "search");
        builder.CloseComponent();
        builder.CloseElement();

        // The lock button appears only when a PIN is set; pressing it makes BuildRenderTree show
        // the lock screen on the next render.
        if (_hasPin)
        {
            builder.OpenElement(101, "button");
            builder.AddAttribute(102, "type", "button");
            builder.AddAttribute(103, "class", "icon-btn");
            builder.AddAttribute(104, "title", "Lock");
            builder.AddAttribute(105, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _locked = true; }));
            builder.OpenComponent<Icon>(106);
            builder.AddComponentParameter(107, "Name", "lock");
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();

        // At most one licence banner, the most pressing one.
        if (Licence.IsMoved)
        {
            // The chain order sets priority: a moved shop shows only the moved banner, and an
            // Active licence with 10 days left shows its ending banner only when the shop is not
            // moved and CanWrite is true.
            builder.OpenElement(108, "div");
            builder.AddAttribute(109, "class", "banner warn");
            builder.OpenComponent<Icon>(110);
            builder.AddComponentParameter(111, "Name", "info");
            builder.CloseComponent();
            builder.AddMarkupContent(112, "<span>This shop has moved to GalvoTro Accounting. You can view, print and back up here.</span>");
            builder.OpenElement(113, "button");
            builder.AddAttribute(114, "type", "button");
            builder.AddAttribute(115, "class", "btn");
            builder.AddAttribute(116, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("move")));
            builder.AddContent(117, "Details");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (!Licence.CanWrite)
        {
            // The text is LicenceStatus.Message itself, not a fixed string.
            builder.OpenElement(118, "div");
            builder.AddAttribute(119, "class", "banner bad");
            builder.OpenComponent<Icon>(120);
            builder.AddComponentParameter(121, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(122, "span");
            builder.AddContent(123, status.Message);
            builder.CloseElement();
            builder.OpenElement(124, "button");
            builder.AddAttribute(125, "type", "button");
            builder.AddAttribute(126, "class", "btn");
            builder.AddAttribute(127, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("subscription")));
            builder.AddContent(128, "Open subscription");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (status.State == LicenceState.Active && status.DaysLeft <= 30)
        {
            // Uses the same 30-day threshold as LicenceText, so the pill and this banner start
            // counting down together.
            builder.OpenElement(129, "div");
            builder.AddAttribute(130, "class", "banner");
            builder.OpenComponent<Icon>(131);
            builder.AddComponentParameter(132, "Name", "info");
            builder.CloseComponent();
            builder.OpenElement(133, "span");
            builder.AddContent(134, "Your subscription ends in ");
            builder.AddContent(135, status.DaysLeft);
            builder.AddContent(136, " day(s).");
            builder.CloseElement();
            builder.OpenElement(137, "button");
            builder.AddAttribute(138, "type", "button");
            builder.AddAttribute(139, "class", "btn");
            builder.AddAttribute(140, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("subscription")));
            builder.AddContent(141, "Renew");
            builder.CloseElement();
            builder.CloseElement();
        }
        else if (status.State == LicenceState.Grace)
        {
            // Reached only when no earlier case in the chain matched.
            builder.OpenElement(142, "div");
            builder.AddAttribute(143, "class", "banner warn");
            builder.OpenComponent<Icon>(144);
            builder.AddComponentParameter(145, "Name", "alert");
            builder.CloseComponent();
            builder.OpenElement(146, "span");
            builder.AddContent(147, status.Message);
            builder.CloseElement();
            builder.OpenElement(148, "button");
            builder.AddAttribute(149, "type", "button");
            builder.AddAttribute(150, "class", "btn");
            builder.AddAttribute(151, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("subscription")));
            builder.AddContent(152, "Renew");
            builder.CloseElement();
            builder.CloseElement();
        }

        UpdateManifest? update = Updates.Available;
        // Separate from the licence chain, so an update banner can sit under a licence banner.
        if (update != null)
        {
            builder.OpenElement(153, "div");
            builder.AddAttribute(154, "class", "banner");
            builder.OpenComponent<Icon>(155);
            builder.AddComponentParameter(156, "Name", "download");
            builder.CloseComponent();
            builder.OpenElement(157, "span");
            builder.AddContent(158, "Version ");
            builder.OpenElement(159, "b");
            builder.AddContent(160, update.Version);
            builder.CloseElement();
            builder.AddContent(161, " is ready.");
            builder.CloseElement();
            builder.OpenElement(162, "button");
            builder.AddAttribute(163, "type", "button");
            builder.AddAttribute(164, "class", "btn");
            builder.AddAttribute(165, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("subscription")));
            builder.AddContent(166, "See what is new");
            builder.CloseElement();
            builder.CloseElement();
        }

        // A screen that fails shows a friendly card instead of taking the
        // whole app down with it.
        builder.OpenElement(167, "main");
        builder.AddAttribute(168, "class", "main");
        // Only the page body is inside the boundary, so a failing screen leaves the rail, the top
        // bar and the banners in place.
        builder.OpenComponent<SafeBoundary>(169);
        builder.AddAttribute(170, "ChildContent", (RenderFragment)(content => content.AddContent(171, Body)));
        builder.AddAttribute(172, "ErrorContent", (RenderFragment<Exception>)(error => content =>
        {
            content.OpenElement(173, "div");
            content.AddAttribute(174, "class", "card empty");
            content.OpenComponent<Icon>(175);
            content.AddComponentParameter(176, "Name", "alert");
            content.CloseComponent();
            content.AddMarkupContent(177, "\n                            ");
            content.AddMarkupContent(178, "<h3>This screen hit a problem</h3>\n                            ");
            content.AddMarkupContent(179, "<p>Your data is safe. The details are written to the log for support.</p>\n                            ");
            content.OpenElement(180, "button");
            content.AddAttribute(181, "type", "button");
            content.AddAttribute(182, "class", "btn primary");
            // Recover resets the boundary so the same page is rendered again.
            content.AddAttribute(183, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Recover));
            content.AddContent(184, "Open it again");
            content.CloseElement();
            content.CloseElement();
        }));
        // Sets the boundary field each time this frame is built, so Recover and OnLocation reach
        // the live instance.
        builder.AddComponentReferenceCapture(185, value => _boundary = (SafeBoundary)value);
        builder.CloseComponent();
        builder.CloseElement();

        builder.CloseElement();
        builder.CloseElement();

        // Written after the shell closes, so the palette is outside app-shell rather than nested
        // in the page column.
        if (_finding)
        {
            builder.OpenComponent<CommandPalette>(186);
            // Closing from the palette only clears the flag; the EventCallback rerenders.
            builder.AddComponentParameter(187, "OnClose", EventCallback.Factory.Create(this, () => { _finding = false; }));
            builder.CloseComponent();
        }
    }
}
