/*
 * Renders the company onboarding page: the server's setup checklist with a progress bar, a button
 * that creates default masters, four organization tiles, and the numbered import list with a row
 * count for each area. LoadAsync fills the _status, _counts and _statusError fields that
 * BuildRenderTree reads. It runs on initialization, from the header refresh button and after
 * provisioning succeeds. While _loading is true only a skeleton is drawn, so every section waits
 * for both reads to finish. The organization tiles go to the company page, and each import row
 * goes to /setup/import/{key}.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Model.DTOs.CompanySetup;
using GalvoTro.Accounting.Model.DTOs.Organization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Setup;

/// <summary>
/// Company onboarding hub: readiness, the four setup areas, and the import order. Each
/// import tile opens its own wizard.
/// </summary>
[Route("/setup")]
public class SetupHub : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private ToastService Toasts { get; set; } = default!;
    /// <summary>
    /// Auth supplies the company name for the header subtitle and the company id used by both API
    /// reads, provisioning and the company page link.
    /// </summary>
    [Inject] private AuthService Auth { get; set; } = default!;
    [Inject] private ICompanySetupHttpService Setup { get; set; } = default!;
    [Inject] private IOrganizationHttpService Org { get; set; } = default!;

    /// <summary>
    /// Checklist from the last successful status read; null until one succeeds, and a later failed
    /// read leaves it as it was.
    /// </summary>
    private CompanySetupStatusResponse? _status;
    /// <summary>
    /// Per-area counters, set to null whenever their read fails, which hides every count badge in
    /// the import list.
    /// </summary>
    private CompanySetupStatus? _counts;
    /// <summary>
    /// _loading starts true, so the first render, which Blazor makes before OnInitializedAsync
    /// finishes, shows the skeleton. _busy is true only while a provisioning call is awaited.
    /// </summary>
    private bool _loading = true, _busy;
    /// <summary>
    /// Shown in a warning banner only when _status is null, so an error after an earlier successful
    /// load is not displayed.
    /// </summary>
    private string? _statusError;

    /// <summary>
    /// Sequence numbers are fixed literals, one per call site, so Blazor's diff can match frames
    /// between renders. Inside the foreach and for loops the same numbers repeat on every
    /// iteration.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Company setup")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "page");

        builder.OpenComponent<PageHeader>(6);
        builder.AddComponentParameter(7, "Title", "Company Setup");
        builder.AddComponentParameter(8, "Subtitle", Auth.CompanyName);
        builder.AddComponentParameter(9, "BackHref", "/more");
        builder.AddAttribute(10, "Actions", (RenderFragment)(actions =>
        {
            actions.OpenElement(11, "button");
            actions.AddAttribute(12, "class", "icon-btn");
            actions.AddAttribute(13, "aria-label", "Refresh");
            // Refresh calls LoadAsync directly. The EventCallback re-renders after the handler
            // yields and again when it completes, so the skeleton appears during the reload.
            actions.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadAsync));
            actions.OpenComponent<Icon>(15);
            actions.AddComponentParameter(16, "Name", "refresh");
            actions.CloseComponent();
            actions.CloseElement();
        }));
        builder.CloseComponent();

        // Only the header and the skeleton render while loading. Everything below waits for both
        // reads.
        if (_loading)
        {
            builder.AddMarkupContent(17, "<div class=\"skeleton\" style=\"height:110px;border-radius:20px\"></div>\n        ");
            builder.OpenComponent<States>(18);
            builder.AddComponentParameter(19, "Mode", "loading");
            builder.AddComponentParameter(20, "Rows", 4);
            builder.CloseComponent();
        }
        else
        {
            if (_status is { } status)
            {
                // Completed steps, used both for the progress width and for the "done / total"
                // text.
                int done = status.Steps.Count(s => s.IsCompleted);

                builder.OpenElement(21, "div");
                builder.AddAttribute(22, "class", "hero-card");
                builder.AddMarkupContent(23, "<div class=\"lbl\">Onboarding</div>\n                ");
                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "val");
                builder.AddContent(26, status.IsReadyForTransactions ? "Ready for transactions" : "Setup in progress");
                builder.CloseElement();
                builder.AddMarkupContent(27, "\n                ");
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "style", "margin-top:12px");
                builder.OpenElement(30, "div");
                builder.AddAttribute(31, "class", "progress");
                builder.OpenElement(32, "div");
                // Integer percentage, truncated. For example, 3 of 8 steps done gives 300 / 8 =
                // 37%. An empty step list gives 0 instead of dividing by zero.
                builder.AddAttribute(33, "style", "width:" + (status.Steps.Count == 0 ? 0 : done * 100 / status.Steps.Count) + "%");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(34, "\n                ");
                builder.OpenElement(35, "div");
                builder.AddAttribute(36, "class", "sub");
                builder.OpenElement(37, "span");
                builder.OpenElement(38, "b");
                builder.AddContent(39, done);
                builder.AddContent(40, " / ");
                builder.AddContent(41, status.Steps.Count);
                builder.CloseElement();
                builder.AddContent(42, " steps done");
                builder.CloseElement();
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(43, "div");
                builder.AddAttribute(44, "class", "card list mt");
                foreach (CompanySetupStepResponse step in status.Steps)
                {
                    builder.OpenElement(45, "div");
                    builder.AddAttribute(46, "class", "list-item");
                    builder.AddAttribute(47, "style", "cursor:default");
                    builder.OpenElement(48, "span");
                    // Completed steps get "ok" and a check icon. Required open steps get "warn".
                    // Optional open steps get no extra class. Both kinds of open step show the
                    // clock icon.
                    builder.AddAttribute(49, "class", "avatar " + (step.IsCompleted ? "ok" : step.IsRequired ? "warn" : ""));
                    builder.OpenComponent<Icon>(50);
                    builder.AddComponentParameter(51, "Name", step.IsCompleted ? "check" : "clock");
                    builder.CloseComponent();
                    builder.CloseElement();
                    builder.AddMarkupContent(52, "\n                        ");
                    builder.OpenElement(53, "span");
                    builder.AddAttribute(54, "class", "li-body");
                    builder.OpenElement(55, "span");
                    builder.AddAttribute(56, "class", "li-title");
                    builder.AddAttribute(57, "style", "display:block");
                    builder.AddContent(58, step.StepName);
                    builder.CloseElement();
                    // Notes are rendered only when they contain non-whitespace text.
                    if (!string.IsNullOrWhiteSpace(step.Notes))
                    {
                        builder.OpenElement(59, "span");
                        builder.AddAttribute(60, "class", "li-sub");
                        builder.AddAttribute(61, "style", "display:block;white-space:normal");
                        builder.AddContent(62, step.Notes);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    builder.AddMarkupContent(63, "\n                        ");
                    builder.OpenElement(64, "span");
                    builder.AddAttribute(65, "class", "li-trail");
                    // The Required badge appears only on required steps not yet completed,
                    // matching the "warn" avatar above.
                    if (step.IsRequired && !step.IsCompleted)
                    {
                        builder.AddMarkupContent(66, "<span class=\"badge warn\">Required</span>");
                    }
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // The provisioning button appears only while the status reports the company as not
                // provisioned. After a successful call, LoadAsync refetches the status, so the
                // button goes away once the server reports it provisioned.
                if (!status.IsProvisioned)
                {
                    builder.OpenElement(67, "button");
                    builder.AddAttribute(68, "class", "btn btn-primary btn-block mt");
                    // Disabled while _busy, so a second click cannot start another provisioning
                    // call before the first returns. The spinner replaces the icon for the same
                    // period.
                    builder.AddAttribute(69, "disabled", _busy);
                    builder.AddAttribute(70, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ProvisionAsync));
                    if (_busy)
                    {
                        builder.AddMarkupContent(71, "<span class=\"spinner sm\"></span>");
                    }
                    else
                    {
                        builder.OpenComponent<Icon>(72);
                        builder.AddComponentParameter(73, "Name", "zap");
                        builder.CloseComponent();
                    }
                    builder.AddMarkupContent(74, " Create default masters\n                ");
                    builder.CloseElement();
                    builder.AddMarkupContent(75, "\n                ");
                    builder.AddMarkupContent(76, "<p class=\"muted small mt-s\">Creates the standard account groups, ledgers, tax masters and numbering for your company.</p>");
                }
            }
            else if (_statusError != null)
            {
                // Reached only when no status has loaded and the last status read failed. The
                // counters and the sections below still render.
                builder.OpenElement(77, "div");
                builder.AddAttribute(78, "class", "banner warn");
                builder.OpenComponent<Icon>(79);
                builder.AddComponentParameter(80, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(81, "span");
                builder.AddContent(82, _statusError);
                builder.CloseElement();
                builder.CloseElement();
            }

            // The organization tiles and the import list render whenever loading has finished,
            // whatever the status read returned.
            builder.AddMarkupContent(83, "<div class=\"section-title\"><span>Organization</span></div>\n        ");
            builder.OpenElement(84, "div");
            builder.AddAttribute(85, "class", "grid-2");

            builder.OpenElement(86, "button");
            builder.AddAttribute(87, "class", "tile");
            // All four organization tiles call Open(0), so each leads to the same company page.
            builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open(0)));
            builder.OpenElement(89, "span");
            builder.AddAttribute(90, "class", "t-ic c1");
            builder.OpenComponent<Icon>(91);
            builder.AddComponentParameter(92, "Name", "building");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(93, "<span class=\"t-title\">Company profile</span>");
            builder.AddMarkupContent(94, "<span class=\"t-sub\">GSTIN, PAN, address</span>");
            builder.CloseElement();
            builder.AddMarkupContent(95, "\n            ");

            builder.OpenElement(96, "button");
            builder.AddAttribute(97, "class", "tile");
            builder.AddAttribute(98, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open(0)));
            builder.OpenElement(99, "span");
            builder.AddAttribute(100, "class", "t-ic c6");
            builder.OpenComponent<Icon>(101);
            builder.AddComponentParameter(102, "Name", "globe");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(103, "<span class=\"t-title\">Store domains</span>");
            builder.AddMarkupContent(104, "<span class=\"t-sub\">Online store URLs</span>");
            builder.CloseElement();
            builder.AddMarkupContent(105, "\n            ");

            builder.OpenElement(106, "button");
            builder.AddAttribute(107, "class", "tile");
            builder.AddAttribute(108, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open(0)));
            builder.OpenElement(109, "span");
            builder.AddAttribute(110, "class", "t-ic c3");
            builder.OpenComponent<Icon>(111);
            builder.AddComponentParameter(112, "Name", "building");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(113, "<span class=\"t-title\">Branches</span>");
            builder.CloseElement();
            builder.AddMarkupContent(114, "\n            ");

            builder.OpenElement(115, "button");
            builder.AddAttribute(116, "class", "tile");
            builder.AddAttribute(117, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Open(0)));
            builder.OpenElement(118, "span");
            builder.AddAttribute(119, "class", "t-ic c4");
            builder.OpenComponent<Icon>(120);
            builder.AddComponentParameter(121, "Name", "calendar");
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(122, "<span class=\"t-title\">Financial years</span>");
            builder.CloseElement();
            builder.CloseElement();

            builder.AddMarkupContent(123, "<div class=\"section-title\"><span>Import your data</span><span>in this order</span></div>\n        ");
            builder.OpenElement(124, "div");
            builder.AddAttribute(125, "class", "card list");
            // Rows are numbered from 1 in the order of ImportCatalog.All, which is the order the
            // heading asks imports to follow.
            for (int i = 0; i < ImportCatalog.All.Count; i++)
            {
                // kind and number are declared inside the loop body, so the click lambda below
                // captures this row's kind rather than a shared variable.
                ImportKind kind = ImportCatalog.All[i];
                int number = i + 1;

                builder.OpenElement(126, "button");
                builder.AddAttribute(127, "class", "list-item");
                builder.AddAttribute(128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/setup/import/" + kind.Key)));
                builder.OpenElement(129, "span");
                // The catalog colour picks the avatar class: "c2" gives "ok", "c3" gives "warn",
                // and any other value gives neither.
                builder.AddAttribute(130, "class", "avatar " + (kind.Color == "c2" ? "ok" : kind.Color == "c3" ? "warn" : ""));
                builder.OpenComponent<Icon>(131);
                builder.AddComponentParameter(132, "Name", kind.Icon);
                builder.CloseComponent();
                builder.CloseElement();
                builder.AddMarkupContent(133, "\n                    ");
                builder.OpenElement(134, "span");
                builder.AddAttribute(135, "class", "li-body");
                builder.OpenElement(136, "span");
                builder.AddAttribute(137, "class", "li-title");
                builder.AddAttribute(138, "style", "display:block");
                builder.AddContent(139, number);
                builder.AddContent(140, ". ");
                builder.AddContent(141, kind.Title);
                builder.CloseElement();
                builder.AddMarkupContent(142, "\n                        ");
                builder.OpenElement(143, "span");
                builder.AddAttribute(144, "class", "li-sub");
                builder.AddAttribute(145, "style", "display:block");
                builder.AddContent(146, kind.Description);
                builder.CloseElement();
                builder.CloseElement();
                builder.AddMarkupContent(147, "\n                    ");
                builder.OpenElement(148, "span");
                builder.AddAttribute(149, "class", "li-trail");
                // A badge appears only when Count returns a number. That means the counters loaded
                // and the key is one Count maps. A zero count shows a plain badge; a positive
                // count adds "ok".
                if (Count(kind.Key) is int count)
                {
                    builder.OpenElement(150, "span");
                    builder.AddAttribute(151, "class", "badge " + (count > 0 ? "ok" : ""));
                    builder.AddContent(152, count);
                    builder.CloseElement();
                }
                builder.CloseElement();
                builder.AddMarkupContent(153, "\n                    ");
                builder.OpenComponent<Icon>(154);
                builder.AddComponentParameter(155, "Name", "chevron-right");
                builder.CloseComponent();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.AddMarkupContent(156, "\n        ");
            builder.AddMarkupContent(157, "<p class=\"muted small mt-s\">Upload Excel or CSV files from Tally, Busy, Zoho or any spreadsheet. You'll match columns and review everything before it's saved.</p>");
        }

        builder.CloseElement();
    }

    /// <summary>
    /// The first load starts here. Because _loading is already true, the first render shows the
    /// skeleton until this task completes.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadAsync();

    /// <summary>Both reads together: the onboarding checklist and the per-module counters.</summary>
    private async Task LoadAsync()
    {
        _loading = true;
        _statusError = null;

        // A missing company id becomes 0 and is still sent to the status read.
        int companyId = Auth.CompanyId.GetValueOrDefault();
        // Both requests start before either is awaited, so they run concurrently. Reading .Result
        // after WhenAll does not block, because both tasks have finished.
        Task<ApiResult<CompanySetupStatusResponse>> statusTask = Org.GetCompanySetupStatusAsync(companyId);
        Task<ApiResult<CompanySetupStatus>> countsTask = Setup.GetStatusAsync();
        await Task.WhenAll(statusTask, countsTask);

        // On failure _status is not cleared, so an earlier checklist stays on screen and the error
        // banner stays hidden.
        if (statusTask.Result.Success)
        {
            _status = statusTask.Result.Data;
        }
        else
        {
            _statusError = J.Error(statusTask.Result, "Could not load the onboarding status.");
        }

        // A failed counters read leaves _counts null, so Count returns null for every key and no
        // badges render.
        _counts = countsTask.Result.Success ? countsTask.Result.Data : null;
        // No explicit StateHasChanged call is made here. The re-render comes from the lifecycle
        // method or event callback that awaited this task.
        _loading = false;
    }

    /// <summary>Rows already imported for one area — null while counters are unavailable.</summary>
    private int? Count(string key) => _counts is null ? null : key switch
    {
        "account-groups" => _counts.AccountGroups,
        "ledgers" => _counts.Ledgers,
        "customers" => _counts.Customers,
        "vendors" => _counts.Vendors,
        "items" => _counts.Products,
        "opening-balances" => _counts.LedgerOpeningBalances,
        "sales-bills" => _counts.SalesOpeningBills,
        "purchase-bills" => _counts.PurchaseOpeningBills,
        _ => (int?)null,
    };

    /// <summary>
    /// Navigates to the company page for the signed-in company. A null CompanyId interpolates as an
    /// empty string, giving "/m/company/".
    /// </summary>
    private void Open(int kind) =>
        Nav.NavigateTo($"/m/company/{Auth.CompanyId}");

    private async Task ProvisionAsync()
    {
        // Set before the first await, so the render Blazor makes when the handler yields shows the
        // spinner and the disabled button.
        _busy = true;
        var result = await Org.ProvisionCompanyAsync(Auth.CompanyId.GetValueOrDefault());
        // Reset before the result is checked, so the button is enabled again after both success
        // and failure.
        _busy = false;
        // On failure only a toast is shown. The page keeps its current data and is not reloaded.
        if (!result.Success)
        {
            Toasts.Error(J.Error(result, "Could not create the default masters."));
            return;
        }

        Toasts.Success("Default masters created");
        // Reloads both the checklist and the counters so the progress, the provisioning button and
        // the badges reflect the newly created masters.
        await LoadAsync();
    }
}
