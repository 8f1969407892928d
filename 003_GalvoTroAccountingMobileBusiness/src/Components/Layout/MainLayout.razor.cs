/*
 * Wraps every page in an app shell, after first checking the session, the company, the setup state
 * and the access rights. OnInitializedAsync runs those checks in order and may redirect to login,
 * company selection or the setup wizard. Only when all pass does it load access rights and set
 * _ready; until then BuildRenderTree draws a static skeleton. Each later render rebuilds the
 * sidebar, content, tab bar and quick-add sheet from the current path and Access. Blocked and
 * MayEnter decide whether the body is swapped for a LockView and whether the shell is dimmed.
 * Event subscriptions re-render or redirect through InvokeAsync, and Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Organization;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using NavLink = GalvoTro.Accounting.Mobile.BusinessApp.Services.NavLink;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout
{
    public class MainLayout : LayoutComponentBase, IDisposable
    {
        [Inject] NavigationManager Nav { get; set; } = null!;
        [Inject] ISetupWizardHttpService SetupWizard { get; set; } = null!;
        [Inject] AccessService Access { get; set; } = null!;
        [Inject] AuthService Auth { get; set; } = null!;

        /// <summary>
        /// _ready is set only at the end of a successful OnInitializedAsync, _quick holds the
        /// quick-add sheet's open state, and _skipped turns on the unfinished-setup banner.
        /// </summary>
        bool _ready, _quick, _skipped;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // While initialization is still running or has redirected, only the skeleton is drawn,
            // so Access is never read before LoadAsync completes.
            if (!_ready)
            {
                builder.OpenRegion(0);
                RenderSkeleton(builder);
                builder.CloseRegion();
                return;
            }

            // Recomputed on every render, so a re-render triggered by OnAccess or OnLocation picks
            // up new rights and the new path.
            List<NavGroup> groups = NavModel.For(Access, NavModel.SidebarGroups);
            List<NavLink> creatable = NavModel.Creatable(Access);
            bool showWork = Access.ShowsAny("sales", "purchases", "payments", "banking");
            bool showReports = Access.ShowsAny("reports", "reports-bi");
            string? reason = Blocked();

            // Each helper is wrapped in its own region, which gives it a separate sequence-number
            // space, so helpers can start again at 0 without clashing with this method's numbers.
            builder.OpenComponent<ShortcutHost>(1);
            builder.CloseComponent();

            builder.OpenElement(2, "div");
            // With no create rights the class becomes "shell look-only"; otherwise it is "shell "
            // with a trailing space.
            builder.AddAttribute(3, "class", "shell " + (MayEnter() ? "" : "look-only"));

            builder.OpenRegion(4);
            RenderSidebar(builder, groups);
            builder.CloseRegion();

            builder.OpenRegion(5);
            RenderContent(builder, reason);
            builder.CloseRegion();

            builder.OpenRegion(6);
            // The centre quick-add button is shown only when at least one creatable link exists.
            RenderTabbar(builder, showWork, creatable.Count > 0, showReports);
            builder.CloseRegion();

            builder.CloseElement();

            builder.OpenRegion(7);
            RenderQuickAdd(builder);
            builder.CloseRegion();
        }

        void RenderSidebar(RenderTreeBuilder b, List<NavGroup> groups)
        {
            b.OpenElement(0, "aside");
            b.AddAttribute(1, "class", "sidebar");
            b.AddMarkupContent(2, "<div class=\"sb-brand\"><img class=\"logo-img\" src=\"logo.png\" alt><span>Accounting</span></div>");

            b.OpenElement(3, "button");
            b.AddAttribute(4, "class", "sb-company");
            b.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SwitchCompany));
            AddIcon(b, 6, "building");
            b.AddContent(7, " ");
            b.OpenElement(8, "span");
            b.AddAttribute(9, "class", "grow");
            b.OpenElement(10, "b");
            // Falls back to "Select company" when no company name is set.
            b.AddContent(11, Auth.CompanyName ?? "Select company");
            b.CloseElement();
            b.AddMarkupContent(12, "<br><small style=\"opacity:.7\">Tap to switch</small>");
            b.CloseElement();
            b.AddContent(13, " ");
            AddIcon(b, 14, "repeat", 16);
            b.CloseElement();

            // Each group emits a header div and then one button per link; the sequence numbers
            // repeat on every iteration.
            foreach (NavGroup g in groups)
            {
                b.OpenElement(15, "div");
                b.AddAttribute(16, "class", "sb-group");
                b.AddContent(17, g.Title);
                b.CloseElement();

                foreach (NavLink l in g.Links)
                {
                    b.OpenElement(18, "button");
                    // Prefix match against the current path, so a link to "/sales" is also marked
                    // active on "/sales/new".
                    b.AddAttribute(19, "class", "sb-link " + (IsActive(l.Href) ? "active" : ""));
                    // The lambda captures the per-iteration loop variable, so each button
                    // navigates to its own link.
                    b.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go(l.Href)));
                    AddIcon(b, 21, l.Icon);
                    b.AddContent(22, " ");
                    b.OpenElement(23, "span");
                    b.AddAttribute(24, "class", "grow");
                    b.AddContent(25, l.Title);
                    b.CloseElement();
                    // A locked link gets a lock icon but stays clickable; Blocked decides what the
                    // target page shows.
                    if (NavModel.Locked(Access, l))
                        AddIcon(b, 26, "lock", 14);
                    b.CloseElement();
                }
            }

            // A flex spacer that pushes the settings button to the bottom of the sidebar.
            b.AddMarkupContent(27, "<div style=\"flex:1\"></div>");
            b.OpenElement(28, "button");
            b.AddAttribute(29, "class", "sb-link");
            b.AddAttribute(30, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go("/more")));
            AddIcon(b, 31, "settings");
            b.AddContent(32, " Settings & profile");
            b.CloseElement();
            b.CloseElement();
        }

        void RenderContent(RenderTreeBuilder b, string? reason)
        {
            b.OpenElement(0, "main");
            b.AddAttribute(1, "class", "content");

            // _skipped is true only when the wizard reported both completed and skipped, because
            // an incomplete state redirects before _ready is set.
            if (_skipped)
            {
                b.OpenElement(2, "div");
                b.AddAttribute(3, "class", "banner info");
                b.AddAttribute(4, "style", "margin:12px 16px 0");
                AddIcon(b, 5, "alert");
                b.AddMarkupContent(6, " <div class=\"grow\"><b>Company setup not finished</b><div class=\"small\">Add your template and products in a few minutes.</div></div> ");
                b.OpenElement(7, "button");
                b.AddAttribute(8, "class", "btn btn-primary btn-sm");
                b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, FinishSetupAsync));
                b.AddContent(10, "Finish setup");
                b.CloseElement();
                b.CloseElement();
            }

            // reason is "plan", "role" or "view" from Blocked; any non-null value replaces the
            // page body with LockView.
            if (reason != null)
            {
                b.OpenComponent<LockView>(11);
                b.AddComponentParameter(12, "Reason", reason);
                b.CloseComponent();
            }
            else
            {
                b.AddContent(13, Body);
            }

            b.CloseElement();
        }

        void RenderTabbar(RenderTreeBuilder b, bool showWork, bool showQuickAdd, bool showReports)
        {
            b.OpenElement(0, "nav");
            b.AddAttribute(1, "class", "tabbar");

            AddTab(b, 2, "/home", "home", "Home", "/home");

            // Work is active under any of its prefixes, e.g. "/doc/42" or "/banking".
            if (showWork)
                AddTab(b, 3, "/transactions", "repeat", "Work",
                    "/transactions", "/sales", "/purchases", "/payments", "/banking", "/doc/");

            if (showQuickAdd)
            {
                b.OpenElement(4, "div");
                b.AddAttribute(5, "class", "tab-add-wrap");
                b.OpenElement(6, "button");
                b.AddAttribute(7, "class", "tab-add");
                b.AddAttribute(8, "aria-label", "Quick add");
                // Only sets the flag; the re-render after the event callback opens the Sheet
                // through its Open parameter.
                b.AddAttribute(9, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _quick = true; }));
                AddIcon(b, 10, "plus");
                b.CloseElement();
                b.CloseElement();
            }

            if (showReports)
                AddTab(b, 11, "/reports", "bar-chart", "Reports", "/reports");

            // Home and More are always present; More also stays active under "/m/" and "/profile".
            AddTab(b, 12, "/more", "grid", "More", "/more", "/m/", "/profile");

            b.CloseElement();
        }

        void RenderQuickAdd(RenderTreeBuilder b)
        {
            // A two-way binding: Open reads _quick, and OpenChanged writes it back when the sheet
            // closes itself.
            b.OpenComponent<Sheet>(0);
            b.AddComponentParameter(1, "Title", "Quick add");
            b.AddComponentParameter(2, "Open", _quick);
            b.AddComponentParameter(3, "OpenChanged", EventCallback.Factory.Create<bool>(this, (bool open) => { _quick = open; }));
            b.AddAttribute(4, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenElement(0, "div");
                c.AddAttribute(1, "class", "grid-2");
                // Creatable is evaluated again when the fragment renders, not taken from the list
                // built in BuildRenderTree.
                foreach (NavLink q in NavModel.Creatable(Access))
                {
                    c.OpenElement(2, "button");
                    c.AddAttribute(3, "class", "tile");
                    // QuickGo clears _quick before navigating, so the sheet is closed on the next
                    // page.
                    c.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => QuickGo(q.Href)));
                    c.OpenElement(5, "span");
                    c.AddAttribute(6, "class", "t-ic " + q.Color);
                    AddIcon(c, 7, q.Icon);
                    c.CloseElement();
                    c.AddContent(8, " ");
                    c.OpenElement(9, "span");
                    c.AddAttribute(10, "class", "t-title");
                    c.AddContent(11, q.Title);
                    c.CloseElement();
                    c.CloseElement();
                }
                c.CloseElement();
            }));
            b.CloseComponent();
        }

        /// <summary>
        /// Needs no state or services, so it can render before the injected services are
        /// initialized: seven sidebar rows, a page placeholder and four tab placeholders.
        /// </summary>
        static void RenderSkeleton(RenderTreeBuilder b)
        {
            b.OpenElement(0, "div");
            b.AddAttribute(1, "class", "shell");

            b.OpenElement(2, "aside");
            b.AddAttribute(3, "class", "sidebar sk-side");
            b.AddMarkupContent(4, "<div class=\"skeleton\" style=\"height:44px;width:70%\"></div>"
                + "<div class=\"skeleton\" style=\"height:56px\"></div>");
            for (int row = 0; row < 7; row++)
                b.AddMarkupContent(5, "<div class=\"skeleton\" style=\"height:36px\"></div>");
            b.CloseElement();

            b.AddMarkupContent(6, "<main class=\"content\"><div class=\"page\">"
                + "<div class=\"page-header\"><div class=\"ph-title\">"
                + "<div class=\"skeleton\" style=\"height:24px;width:55%\"></div>"
                + "<div class=\"skeleton\" style=\"height:12px;width:30%;margin-top:8px\"></div>"
                + "</div></div>"
                + "<div class=\"skeleton\" style=\"height:128px;border-radius:20px\"></div>"
                + "<div class=\"grid-2 mt\">"
                + "<div class=\"skeleton\" style=\"height:92px\"></div>"
                + "<div class=\"skeleton\" style=\"height:92px\"></div>"
                + "<div class=\"skeleton\" style=\"height:92px\"></div>"
                + "<div class=\"skeleton\" style=\"height:92px\"></div>"
                + "</div>"
                + "<div class=\"skeleton mt\" style=\"height:150px\"></div>"
                + "</div></main>");

            b.OpenElement(7, "nav");
            b.AddAttribute(8, "class", "tabbar");
            for (int tab = 0; tab < 4; tab++)
                b.AddMarkupContent(9, "<div class=\"tab\"><div class=\"skeleton\" style=\"height:24px;width:24px;border-radius:8px\"></div></div>");
            b.CloseElement();

            b.CloseElement();
        }

        /// <summary>
        /// The caller's seq opens a region, so each tab has a distinct outer number while its inner
        /// elements reuse 0–5. Tab returns "active" when the path starts with any of the prefixes.
        /// </summary>
        void AddTab(RenderTreeBuilder b, int seq, string href, string icon, string label, params string[] prefixes)
        {
            b.OpenRegion(seq);
            b.OpenElement(0, "button");
            b.AddAttribute(1, "class", "tab " + Tab(prefixes));
            b.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Go(href)));
            AddIcon(b, 3, icon);
            b.OpenElement(4, "span");
            b.AddContent(5, label);
            b.CloseElement();
            b.CloseElement();
            b.CloseRegion();
        }

        /// <summary>
        /// When size is null, no Size parameter is passed to Icon at all.
        /// </summary>
        static void AddIcon(RenderTreeBuilder b, int seq, string name, int? size = null)
        {
            b.OpenRegion(seq);
            b.OpenComponent<Icon>(0);
            b.AddComponentParameter(1, "Name", name);
            if (size is int px)
                b.AddComponentParameter(2, "Size", px);
            b.CloseComponent();
            b.CloseRegion();
        }

        async Task FinishSetupAsync()
        {
            // If reopening the wizard succeeds the user goes to the wizard; on failure they go to
            // "/more".
            ApiResult<SetupWizardState> reopened = await SetupWizard.ReopenAsync();
            Nav.NavigateTo(reopened.Success ? "/setup-wizard" : "/more");
        }

        /// <summary>
        /// The three subscriptions are made before any early return, so Dispose can always remove
        /// them. SetupRequired is added only after the redirect checks pass; removing a handler
        /// that was never added does nothing.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            Auth.SessionExpired += OnExpired;
            Access.Changed += OnAccess;
            Nav.LocationChanged += OnLocation;

            // With no session yet, InitializeAsync picks the route. Any route other than Login or
            // SelectCompany carries on with the checks below.
            if (Auth.Session == null)
            {
                StartupRoute route = await Auth.InitializeAsync();
                if (route == StartupRoute.Login)
                {
                    Nav.NavigateTo("/login", replace: true);
                    return;
                }

                if (route == StartupRoute.SelectCompany)
                {
                    Nav.NavigateTo("/company", replace: true);
                    return;
                }
            }
            else if (!Auth.HasCompany)
            {
                Nav.NavigateTo("/company", replace: true);
                return;
            }

            // Without the right to add companies, an unfinished or skipped
            // setup sends the user back to company selection.
            if (!Auth.CanAddCompany)
            {
                ApiResult<SetupWizardState>? cold =
                    await SetupWizard.GetStateAsync();
                // Redirects only when the call succeeded with data and setup is incomplete or
                // skipped. A failed call or null data falls through to the normal checks.
                if (cold is { Success: true, Data: { } coldState }
                    && (!coldState.IsCompleted || coldState.IsSkipped))
                {
                    Nav.NavigateTo("/company?switch=1", replace: true);
                    return;
                }
            }

            Auth.SetupRequired += OnSetupRequired;
            // On "/setup…" paths the lookup is skipped: state is null, _skipped stays false and
            // there is no redirect, so the wizard is not sent to itself.
            ApiResult<SetupWizardState>? state =
                Path.StartsWith("/setup", StringComparison.OrdinalIgnoreCase)
                    ? null
                    : await SetupWizard.GetStateAsync();
            _skipped = state is { Success: true, Data: { } skipped }
                       && skipped.IsSkipped;
            // An incomplete setup returns before _ready is set, so the shell is never shown for
            // that state.
            if (state is { Success: true, Data: { IsCompleted: false } })
            {
                Nav.NavigateTo("/setup-wizard", replace: true);
                return;
            }

            // Access must be loaded before _ready flips, because every ready render reads it.
            await Access.LoadAsync();
            _ready = true;
        }

        string? Blocked()
        {
            // Checks run in order: the reports special case, then the plan mapped to the path,
            // then the feature's state, then create rights. The first match wins, and null means
            // the page may show.
            string p = Path;

            // Reports home has two doors (operational + the BI hub) — gate the
            // page itself on either right, not on the 'reports' feature's
            // own gate.
            if (p.Equals("/reports", StringComparison.OrdinalIgnoreCase)
                && !Access.CanAny("reports", "reports-bi"))
            {
                // Visible but not usable means the plan lacks it ("plan"); not visible at all
                // means the role lacks it ("role").
                return Access.ShowsAny("reports", "reports-bi")
                    ? "plan"
                    : "role";
            }

            string? plan = AccessService.PlanForPath(p);
            if (plan is not null && Access.PlanLocked(plan))
                return "plan";

            string? feature = AccessService.FeatureForPath(p);
            // Paths with no mapped feature are never blocked past this point.
            if (feature is null) return null;

            FeatureState state = Access.State(feature);
            if (state == FeatureState.Locked) return "plan";
            if (state == FeatureState.Hidden) return "role";

            // New/edit pages and /pos require create rights.
            bool needsCreate = p.EndsWith("/new", StringComparison.OrdinalIgnoreCase)
                || p.EndsWith("/edit", StringComparison.OrdinalIgnoreCase)
                || p.Contains("/new/", StringComparison.OrdinalIgnoreCase)
                || p.Equals("/pos", StringComparison.OrdinalIgnoreCase);

            // A user who can open the feature but not create in it gets "view" on these pages.
            return needsCreate && !Access.CanCreate(feature) ? "view" : null;
        }

        bool MayEnter()
        {
            // Used only for the look-only class. Pages with no feature fall back to the global
            // look-only flag, and feature pages need create rights.
            string? feature = AccessService.FeatureForPath(Path);
            if (feature is null) return !Access.IsLookOnly;
            return Access.CanCreate(feature);
        }

        void OnSetupRequired()
        {
            // Events can fire outside the renderer's synchronization context, so navigation is
            // marshalled through InvokeAsync; the returned task is discarded.
            _ = InvokeAsync(() => Nav.NavigateTo("/setup-wizard", replace: true));
        }

        void OnExpired()
        {
            // Hop onto the renderer's sync context before navigating.
            _ = InvokeAsync(() => Nav.NavigateTo("/login", replace: true));
        }

        /// <summary>
        /// Re-renders so the active tab, lock reason and look-only class follow rights and location
        /// changes.
        /// </summary>
        void OnAccess() => _ = InvokeAsync(StateHasChanged);
        void OnLocation(object? s, LocationChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);

        /// <summary>
        /// Example: base-relative "sales/new/?tab=2#x" splits to "sales/new/", trims to "sales/new"
        /// and becomes "/sales/new"; the app root gives "/".
        /// </summary>
        string Path => "/" + Nav.ToBaseRelativePath(Nav.Uri).Split('?', '#')[0].TrimEnd('/');

        string Tab(params string[] prefixes) =>
            prefixes.Any(p => Path.StartsWith(p, StringComparison.OrdinalIgnoreCase)) ? "active" : "";

        bool IsActive(string href) => Path.StartsWith(href, StringComparison.OrdinalIgnoreCase);

        void Go(string href) => Nav.NavigateTo(href);
        void QuickGo(string href)
        {
            _quick = false;
            Nav.NavigateTo(href);
        }

        /// <summary>
        /// The switch=1 query is the same one the setup check above uses for its redirect to
        /// company selection.
        /// </summary>
        void SwitchCompany() => Nav.NavigateTo("/company?switch=1");

        /// <summary>
        /// Unsubscribes all four handlers so the long-lived services stop holding and calling this
        /// component after it is removed.
        /// </summary>
        public void Dispose()
        {
            Auth.SessionExpired -= OnExpired;
            Auth.SetupRequired -= OnSetupRequired;
            Access.Changed -= OnAccess;
            Nav.LocationChanged -= OnLocation;
        }
    }
}
