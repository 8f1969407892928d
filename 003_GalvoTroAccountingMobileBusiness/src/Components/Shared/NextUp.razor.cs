/*
 * Loads pending work once at start and shows it one task at a time, as a card with previous and
 * next buttons. OnInitializedAsync fetches cycles from the quotation service and, when access
 * allows, the company setup status. It builds the task list through FlowCatalog and puts an
 * unfinished-setup task in front. BuildRenderTree then shows a skeleton, an all-clear or failure
 * banner, or the task at _at. That card shows the task's count or hint, its amount, and a button
 * that navigates to its link.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class NextUp : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = default!;
    [Inject] private AccessService Access { get; set; } = default!;
    [Inject] private AuthService Auth { get; set; } = default!;
    [Inject] private IOrganizationHttpService Org { get; set; } = default!;
    [Inject] private IQuotationHttpService Api { get; set; } = default!;

    private List<NextTask> _tasks = new();
    private bool _loading = true;
    private bool _failed;
    /// <summary>
    /// Index of the shown task. Only the arrow buttons change it, and rendering clamps it to the
    /// list.
    /// </summary>
    private int _at = 0;

    protected override async Task OnInitializedAsync()
    {
        // The cycles request starts before the setup status is awaited, so both requests can be in
        // flight together.
        var cyclesTask = Api.GetCyclesAsync();
        // Setup status is fetched only when Access.Can grants "company-setup", using 0 as the
        // company id when none is known. Otherwise setup stays null and no setup task is added.
        var setup = Access.Can("company-setup") ? await Org.GetCompanySetupStatusAsync(Auth.CompanyId ?? 0) : null;
        var cycles = await cyclesTask;
        // Only a failed cycles call sets _failed; a failed setup call just leaves out the setup
        // task.
        _failed = !cycles.Success;
        _tasks = cycles.Success
            ? FlowCatalog.Tasks(FlowCatalog.Index(cycles.Data), Access)
            : new();
        // Example: missing steps A, B, C, D give the hint "Missing: A, B, C", and an empty list
        // gives the pending-steps text. Inserting at 0 makes this the first card.
        if (setup?.Success == true && setup.Data is { IsReadyForTransactions: false })
            _tasks.Insert(0, new NextTask("Finish company setup",
                setup.Data.MissingSteps.Count > 0 ? "Missing: " + string.Join(", ", setup.Data.MissingSteps.Take(3)) : "Required steps are pending",
                "flag", "/setup", 0, null, "Finish"));
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (_loading)
        {
            // A fixed 118px skeleton stands in for the card until loading ends.
            builder.AddMarkupContent(0, "<div class=\"skeleton\" style=\"height:118px;border-radius:18px\"></div>");
            return;
        }

        if (_tasks.Count == 0)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "banner ok");
            builder.OpenComponent<Icon>(3);
            builder.AddComponentParameter(4, "Name", "check-circle");
            builder.CloseComponent();
            builder.OpenElement(5, "span");
            // An empty list reads as up to date unless the cycles call failed.
            builder.AddContent(6, _failed
                ? "Pending work could not be checked. Pull Refresh to try again."
                : "Nothing is waiting. You are up to date.");
            builder.CloseElement();
            builder.CloseElement();
            return;
        }

        // Example: _at 4 with three tasks shows the third task, reading "3 of 3" with the next
        // button disabled.
        var index = Math.Min(_at, _tasks.Count - 1);
        var task = _tasks[index];

        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "next-up");

        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "nu-top");
        builder.OpenElement(11, "span");
        builder.AddContent(12, Access.IsLookOnly ? "Waiting" : "Do this now");
        builder.AddContent(13, " · ");
        builder.AddContent(14, index + 1);
        builder.AddContent(15, " of ");
        builder.AddContent(16, _tasks.Count);
        builder.CloseElement();
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "nu-nav");
        builder.OpenElement(19, "button");
        builder.AddAttribute(20, "type", "button");
        builder.AddAttribute(21, "aria-label", "Previous task");
        builder.AddAttribute(22, "disabled", index == 0);
        // The handlers capture the clamped index, so a step moves from the card actually shown.
        // The buttons are disabled at each end of the list.
        builder.AddAttribute(23, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _at = index - 1; }));
        builder.OpenComponent<Icon>(24);
        builder.AddComponentParameter(25, "Name", "chevron-left");
        builder.AddComponentParameter(26, "Size", 16);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(27, "button");
        builder.AddAttribute(28, "type", "button");
        builder.AddAttribute(29, "aria-label", "Next task");
        builder.AddAttribute(30, "disabled", index >= _tasks.Count - 1);
        builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { _at = index + 1; }));
        builder.OpenComponent<Icon>(32);
        builder.AddComponentParameter(33, "Name", "chevron-right");
        builder.AddComponentParameter(34, "Size", 16);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(35, "div");
        builder.AddAttribute(36, "class", "nu-body");
        builder.OpenElement(37, "span");
        builder.AddAttribute(38, "class", "nu-ic");
        builder.OpenComponent<Icon>(39);
        builder.AddComponentParameter(40, "Name", task.Icon);
        builder.AddComponentParameter(41, "Size", 22);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(42, "div");
        builder.AddAttribute(43, "class", "grow");
        builder.OpenElement(44, "b");
        builder.AddContent(45, task.Title);
        builder.CloseElement();
        builder.OpenElement(46, "small");
        // A positive Count shows "N waiting", otherwise the task's hint. The amount is appended
        // only when it is above zero.
        builder.AddContent(47, task.Count > 0 ? $"{task.Count} waiting" : task.Hint);
        builder.AddContent(48, task.Amount is > 0 ? " · " + Fmt.Compact(task.Amount.Value, true) : "");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(49, "button");
        builder.AddAttribute(50, "type", "button");
        builder.AddAttribute(51, "class", "btn btn-sm nu-go");
        builder.AddAttribute(52, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo(task.Href)));
        builder.AddContent(53, task.Button);
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(54, "div");
        builder.AddAttribute(55, "class", "nu-dots");
        // At most 12 dots are drawn, so with more tasks, cards past the twelfth light no dot.
        for (var dot = 0; dot < _tasks.Count && dot < 12; dot++)
        {
            builder.OpenElement(56, "i");
            builder.AddAttribute(57, "class", dot == index ? "on" : "");
            builder.CloseElement();
        }
        builder.CloseElement();

        builder.CloseElement();
    }
}
