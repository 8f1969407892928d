/*
 * Shows and edits the company's credit rule, checks one customer against it for a proposed bill
 * amount, and lets an owner approve a bill that breaks the rule. On start, the rule and the recent
 * approvals load. A customer id and amount from the query string also run a first check. The body
 * renders only once the rule is in place. The rule inputs write straight into the loaded policy
 * object, which goes to the server only on Save. Picking a customer, changing the amount, saving
 * and approving each rerun the check, and approving also reloads the approvals list.
 */
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using M = GalvoTro.Accounting.Model.DTOs.Trade;

namespace GalvoTro.Accounting.Trade.UI.Pages;

/// <summary>The credit control rule and its owner-only approvals. One screen.</summary>
[Route("/trade/credit")]
public class CreditControl : TradeScreen
{
    /// <summary>
    /// Read from the query string, so a link such as /trade/credit?customerId=7&amp;amount=1500
    /// opens the page with that customer checked for 1500 on first load.
    /// </summary>
    [SupplyParameterFromQuery(Name = "customerId")] public int? QueryCustomer { get; set; }
    /// <summary>
    /// Kept as text and parsed with the invariant culture in OnInitializedAsync; a missing or
    /// unparsable value leaves the amount at 0.
    /// </summary>
    [SupplyParameterFromQuery(Name = "amount")] public string? QueryAmount { get; set; }

    /// <summary>
    /// Null until the first load succeeds. While it is null the body renders nothing, which is why
    /// RenderRule can use policy! without a check. The rule inputs edit this object in place.
    /// </summary>
    private M.CreditPolicyDto? policy;
    /// <summary>
    /// Latest check result. Null hides the stats and approval area, and it is cleared whenever
    /// another customer is picked.
    /// </summary>
    private M.CreditCheckDto? check;
    private List<M.CreditApprovalDto> approvals = new();
    /// <summary>
    /// Zero or less means no customer is picked, and CheckAsync then does nothing.
    /// </summary>
    private int customerId;
    private string? customerName;
    /// <summary>
    /// Bill amount sent with each check; the approval itself uses the amount the server returns in
    /// check.
    /// </summary>
    private decimal amount;
    /// <summary>
    /// Reason typed for an approval, cleared once an approval is created.
    /// </summary>
    private string reason = "";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The numbers passed to the builder are fixed sequence positions that the renderer uses to
        // diff one render against the next. Each call site must keep a constant literal, and loops
        // reuse the same numbers on every pass.
        RenderFragment titleContent = title => title.AddContent(2, "Credit control");
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", titleContent);
        builder.CloseComponent();

        builder.OpenComponent<TradePage>(4);
        builder.AddComponentParameter(5, "Title", "Credit control");
        builder.AddComponentParameter(6, "Subtitle", "Stop new sales to a customer who is over the limit or late");
        builder.AddComponentParameter(7, "Error", Error);
        builder.AddComponentParameter(8, "Notice", Notice);
        // Loading shows only for the first load. Once a policy is present, later calls keep the
        // page visible and rely on buttons disabled by Busy instead.
        builder.AddComponentParameter(9, "Loading", policy == null && Busy);
        builder.AddAttribute(10, "ChildContent", new RenderFragment(RenderBody));
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder builder)
    {
        if (policy == null)
        {
            return;
        }
        RenderRule(builder);
        RenderCheck(builder);
        RenderApprovals(builder);
    }

    private void RenderRule(RenderTreeBuilder builder)
    {
        // Users who cannot manage see every rule field disabled and get a note instead of the Save
        // button.
        var locked = !policy!.CanManage;

        builder.OpenElement(11, "section");
        builder.AddAttribute(12, "class", "tr-card");
        builder.AddMarkupContent(13, "<h2>Rule</h2>");

        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "tr-grid");

        builder.OpenElement(16, "label");
        builder.AddContent(17, "When the rule is broken ");
        builder.OpenElement(18, "select");
        builder.AddAttribute(19, "disabled", locked);
        builder.AddAttribute(20, "value", BindConverter.FormatValue(policy.Mode));
        // The binder writes the chosen option back into policy.Mode. SetUpdatesAttributeName tells
        // the renderer that the browser updates the value attribute, so the select keeps showing
        // the user's pick. The option values Off, Warn and Block are the strings that the check
        // result's Mode is compared against below.
        builder.AddAttribute(21, "onchange",
            EventCallback.Factory.CreateBinder(this, (string? value) => policy.Mode = value!, policy.Mode));
        builder.SetUpdatesAttributeName("value");
        builder.OpenElement(22, "option");
        builder.AddAttribute(23, "value", "Off");
        builder.AddContent(24, "Do nothing (off)");
        builder.CloseElement();
        builder.OpenElement(26, "option");
        builder.AddAttribute(27, "value", "Warn");
        builder.AddContent(28, "Show a warning");
        builder.CloseElement();
        builder.OpenElement(30, "option");
        builder.AddAttribute(31, "value", "Block");
        builder.AddContent(32, "Block the order or invoice");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(34, "label");
        builder.AddContent(35, "Hold if a bill is overdue by more than (days) ");
        builder.OpenElement(36, "input");
        builder.AddAttribute(37, "type", "number");
        builder.AddAttribute(38, "min", "0");
        builder.AddAttribute(39, "placeholder", "No overdue rule");
        builder.AddAttribute(40, "disabled", locked);
        // Nullable binding: clearing the box sets OverdueDays to null, which the placeholder
        // presents as having no overdue rule.
        builder.AddAttribute(41, "value", BindConverter.FormatValue(policy.OverdueDays, CultureInfo.InvariantCulture));
        builder.AddAttribute(42, "onchange",
            EventCallback.Factory.CreateBinder(this, (int? value) => policy.OverdueDays = value,
                policy.OverdueDays, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(44, "label");
        builder.AddContent(45, "Overdue interest (% a year) ");
        builder.OpenElement(46, "input");
        builder.AddAttribute(47, "type", "number");
        builder.AddAttribute(48, "min", "0");
        // min, max and step are browser-side limits on the input; the binder itself only parses
        // the text with the invariant culture.
        builder.AddAttribute(49, "max", "100");
        builder.AddAttribute(50, "step", "0.01");
        builder.AddAttribute(51, "disabled", locked);
        builder.AddAttribute(52, "value", BindConverter.FormatValue(policy.InterestRate, CultureInfo.InvariantCulture));
        builder.AddAttribute(53, "onchange",
            EventCallback.Factory.CreateBinder(this, (decimal value) => policy.InterestRate = value,
                policy.InterestRate, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(55, "label");
        builder.AddContent(56, "Interest-free days after the due date ");
        builder.OpenElement(57, "input");
        builder.AddAttribute(58, "type", "number");
        builder.AddAttribute(59, "min", "0");
        builder.AddAttribute(60, "disabled", locked);
        builder.AddAttribute(61, "value", BindConverter.FormatValue(policy.InterestGraceDays, CultureInfo.InvariantCulture));
        builder.AddAttribute(62, "onchange",
            EventCallback.Factory.CreateBinder(this, (int value) => policy.InterestGraceDays = value,
                policy.InterestGraceDays, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(64, "label");
        builder.AddContent(65, "Reminder message ");
        // Lists the placeholder names the reminder text may contain, shown as plain markup beside
        // the box.
        builder.AddMarkupContent(66, "<small>{customer} {company} {amount} {overdue} {bills}</small>");
        builder.OpenElement(67, "textarea");
        builder.AddAttribute(68, "rows", "4");
        builder.AddAttribute(69, "maxlength", "1000");
        builder.AddAttribute(70, "disabled", locked);
        builder.AddAttribute(71, "value", BindConverter.FormatValue(policy.ReminderTemplate));
        builder.AddAttribute(72, "onchange",
            EventCallback.Factory.CreateBinder(this, (string? value) => policy.ReminderTemplate = value!,
                policy.ReminderTemplate));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(74, "<p class=\"tr-muted\">The credit limit and credit days are set on each customer.</p>");
        // Save is offered only to users who can manage, and it is disabled while Busy is set.
        if (policy.CanManage)
        {
            builder.OpenElement(75, "button");
            builder.AddAttribute(76, "class", "tr-btn tr-primary");
            builder.AddAttribute(77, "disabled", Busy);
            builder.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddContent(79, "Save rule");
            builder.CloseElement();
        }
        else
        {
            builder.AddMarkupContent(80, "<p class=\"tr-muted\">Only the company owner can change these rules.</p>");
        }
        builder.CloseElement();
    }

    private void RenderCheck(RenderTreeBuilder builder)
    {
        builder.OpenElement(81, "section");
        builder.AddAttribute(82, "class", "tr-card");
        builder.AddMarkupContent(83, "<h2>Check a customer</h2>");

        // Lookup starts with the current customer name, so a customer from the query string shows
        // as already picked; a new pick goes to PickAsync.
        builder.OpenComponent<Lookup>(84);
        builder.AddComponentParameter(85, "Initial", customerName);
        builder.AddComponentParameter(86, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, PickAsync));
        builder.CloseComponent();

        builder.OpenElement(88, "label");
        builder.AddContent(89, "New bill amount ");
        builder.OpenElement(90, "input");
        builder.AddAttribute(91, "type", "number");
        builder.AddAttribute(92, "min", "0");
        builder.AddAttribute(93, "step", "0.01");
        builder.AddAttribute(94, "value", BindConverter.FormatValue(amount, CultureInfo.InvariantCulture));
        // Each committed change stores the amount and reruns the check at once, so the stats
        // follow the typed figure. With no customer picked, only the field changes.
        builder.AddAttribute(95, "onchange",
            EventCallback.Factory.CreateBinder(this, async (decimal value) =>
            {
                amount = value;
                await CheckAsync();
            }, amount, CultureInfo.InvariantCulture));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();

        if (check != null)
        {
            builder.OpenElement(96, "div");
            builder.AddAttribute(97, "class", "tr-stats");

            builder.OpenElement(98, "div");
            builder.AddMarkupContent(99, "<span>Limit</span>");
            builder.OpenElement(100, "b");
            // A null limit means the customer has none set, shown as text instead of a money
            // value.
            builder.AddContent(101, check.Limit is { } limit ? TradeFormat.Money(limit) : "Not set");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(103, "div");
            builder.AddMarkupContent(104, "<span>Outstanding</span>");
            builder.OpenElement(105, "b");
            builder.AddContent(106, TradeFormat.Money(check.Outstanding));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(108, "div");
            builder.AddMarkupContent(109, "<span>Overdue</span>");
            builder.OpenElement(110, "b");
            builder.AddContent(111, TradeFormat.Money(check.Overdue));
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(113, "div");
            builder.AddMarkupContent(114, "<span>Oldest overdue</span>");
            builder.OpenElement(115, "b");
            builder.AddContent(116, check.OldestOverdueDays);
            builder.AddContent(117, " days");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();

            // Order matters. An Off mode wins even if reasons are present. Otherwise an empty
            // reason list counts as passing. Only after that are the reasons listed, styled tr-bad
            // when the server marks the bill Blocked and tr-warn otherwise.
            if (check.Mode == "Off")
            {
                builder.AddMarkupContent(118, "<div class=\"tr-muted\">Credit control is off.</div>");
            }
            else if (check.Reasons.Count == 0)
            {
                builder.AddMarkupContent(119, "<div class=\"tr-msg tr-good\">Within the rule.</div>");
            }
            else
            {
                builder.OpenElement(120, "div");
                builder.AddAttribute(121, "class", "tr-msg " + (check.Blocked ? "tr-bad" : "tr-warn"));
                foreach (var line in check.Reasons)
                {
                    builder.OpenElement(122, "div");
                    builder.AddContent(123, line);
                    builder.CloseElement();
                }
                if (check.Approved)
                {
                    builder.AddMarkupContent(124, "<div><b>An unused owner approval covers this amount.</b></div>");
                }
                builder.CloseElement();

                // The approval form appears only when the check says the user can manage, and it
                // is hidden once an unused approval already covers the amount.
                if (check.CanManage && !check.Approved)
                {
                    builder.OpenElement(125, "label");
                    builder.AddContent(126, "Reason for approving ");
                    builder.OpenElement(127, "input");
                    builder.AddAttribute(128, "maxlength", "300");
                    builder.AddAttribute(129, "placeholder", "e.g. cheque promised tomorrow");
                    builder.AddAttribute(130, "value", BindConverter.FormatValue(reason));
                    builder.AddAttribute(131, "onchange",
                        EventCallback.Factory.CreateBinder(this, (string? value) => reason = value!, reason));
                    builder.SetUpdatesAttributeName("value");
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(133, "button");
                    builder.AddAttribute(134, "class", "tr-btn tr-primary");
                    builder.AddAttribute(135, "disabled", Busy);
                    builder.AddAttribute(136, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ApproveAsync));
                    builder.AddContent(137, "Approve one bill up to ");
                    // The button names check.Amount, the figure the server checked, which is also
                    // what ApproveAsync sends.
                    builder.AddContent(138, TradeFormat.Money(check.Amount));
                    builder.AddContent(139, " (24 hours)");
                    builder.CloseElement();
                }
            }
        }
        builder.CloseElement();
    }

    private void RenderApprovals(RenderTreeBuilder builder)
    {
        builder.OpenElement(140, "section");
        builder.AddAttribute(141, "class", "tr-card");
        builder.AddMarkupContent(142, "<h2>Recent approvals</h2>");
        if (approvals.Count == 0)
        {
            builder.AddMarkupContent(143, "<div class=\"tr-muted\">None yet.</div>");
        }
        else
        {
            builder.OpenElement(144, "div");
            builder.AddAttribute(145, "class", "tr-scroll");
            builder.OpenElement(146, "table");
            builder.AddMarkupContent(147,
                "<thead><tr><th>Customer</th><th class=\"tr-num\">Up to</th><th>Reason</th><th>By</th><th>Status</th></tr></thead>");
            builder.OpenElement(148, "tbody");
            foreach (var approval in approvals)
            {
                builder.OpenElement(149, "tr");
                builder.OpenElement(150, "td");
                builder.AddContent(151, approval.CustomerName);
                builder.CloseElement();
                builder.OpenElement(152, "td");
                builder.AddAttribute(153, "class", "tr-num");
                builder.AddContent(154, TradeFormat.Money(approval.Amount));
                builder.CloseElement();
                builder.OpenElement(155, "td");
                builder.AddContent(156, approval.Reason);
                builder.CloseElement();
                builder.OpenElement(157, "td");
                builder.AddContent(158, approval.CreatedBy);
                builder.CloseElement();
                builder.OpenElement(160, "td");
                builder.AddContent(161, ApprovalStatus(approval));
                builder.CloseElement();
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }

    /// <summary>
    /// Status text for one approval row. A recorded UsedOn wins, giving "Used: " followed by
    /// UsedFor. Otherwise the approval reads Expired once ValidUntil has passed and Unused before
    /// that.
    /// </summary>
    private static string ApprovalStatus(M.CreditApprovalDto approval)
    {
        if (approval.UsedOn.HasValue)
        {
            return "Used: " + approval.UsedFor;
        }
        // ToUniversalTime converts before the comparison with UtcNow. A ValidUntil whose Kind is
        // Local or Unspecified is treated as local time, while a Utc value is left as is.
        return approval.ValidUntil.ToUniversalTime() < DateTime.UtcNow ? "Expired" : "Unused";
    }

    protected override async Task OnInitializedAsync()
    {
        // The policy goes through Run, unlike the approvals and the query check, which call Api
        // directly. The policy is held in a local and assigned last, so the body appears in one
        // step after approvals and any first check have loaded.
        var loaded = await Run(() => Api.GetAsync<M.CreditPolicyDto>("api/Credit/policy"));
        await LoadApprovalsAsync();
        if (QueryCustomer is { } id)
        {
            customerId = id;
            // TryParse with NumberStyles.Number turns "1,500.50" into 1500.50, while a missing or
            // non-numeric value leaves amount at 0.
            decimal.TryParse(QueryAmount, NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
            // On failure, check stays null and the page opens without a result. customerName, and
            // with it the Lookup text, is filled only when this check succeeds.
            var c = await Api.GetAsync<M.CreditCheckDto>(CheckUrl());
            if (c.Success)
            {
                check = c.Data;
                customerName = check?.CustomerName;
            }
        }
        policy = loaded;
    }

    private async Task LoadApprovalsAsync()
    {
        // A failed call keeps the current list. A successful call with no data gives an empty
        // list, shown as "None yet."
        var list = await Api.GetAsync<List<M.CreditApprovalDto>>("api/Credit/approvals");
        if (list.Success)
        {
            approvals = list.Data ?? new List<M.CreditApprovalDto>();
        }
    }

    private async Task SaveAsync()
    {
        // On success, the server's copy replaces the edited policy and the check is rerun, because
        // the new rule can change its reasons and Blocked flag. keepMessage keeps the saved notice
        // on screen.
        var saved = await Run(() => Api.PutAsync<M.CreditPolicyDto>("api/Credit/policy", policy!),
            "Credit rule saved.");
        if (saved != null)
        {
            policy = saved;
            await CheckAsync(true);
        }
    }

    private string CheckUrl() =>
        $"api/Credit/check?customerId={customerId}&amount={amount.ToString(CultureInfo.InvariantCulture)}";

    private async Task PickAsync(Lookup.Item item)
    {
        // A cleared pick gives a null item, so customerId becomes 0 and the old result is dropped
        // without a new check.
        customerId = item?.Id ?? 0;
        customerName = item?.Name;
        check = null;
        await CheckAsync();
    }

    private Task CheckAsync() => CheckAsync(false);

    private async Task CheckAsync(bool keepMessage)
    {
        if (customerId <= 0)
        {
            return;
        }
        // Notice is read before the call and written back after it when keepMessage is set, so a
        // message from a save or approval is not replaced during the check's own Run call.
        var notice = Notice;
        // If Run yields nothing, the result area is hidden rather than showing old figures.
        check = await Run(() => Api.GetAsync<M.CreditCheckDto>(CheckUrl()));
        if (keepMessage)
        {
            Notice = notice;
        }
    }

    private async Task ApproveAsync()
    {
        // The request uses check.Amount and the current customerId. check! relies on the Approve
        // button rendering only while a check result exists, and PickAsync clears check whenever
        // the customer changes.
        var done = await Run(() => Api.PostAsync<M.CreditApprovalDto>("api/Credit/approvals",
                new M.CreditApprovalRequest { CustomerId = customerId, Amount = check!.Amount, Reason = reason }),
            "Approved. Save the order or invoice now.");
        if (done == null)
        {
            return;
        }
        // After an approval is created, the reason is cleared and the check is rerun, so the
        // server's Approved flag can hide the form. The list then reloads to show the new row.
        reason = "";
        await CheckAsync(true);
        await LoadApprovalsAsync();
    }
}
