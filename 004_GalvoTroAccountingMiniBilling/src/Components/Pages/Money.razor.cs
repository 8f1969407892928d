/*
 * Shows either the parties who owe money or the parties who are owed money, with the last 50
 * recorded entries for that direction, and a side form for recording an amount against one chosen
 * party. The _kind string picks the direction and is passed straight to every MoneyService call.
 * Load refreshes both lists. Switch, Save and Remove each end by calling Load, so totals and rows
 * reflect the service after every change. Selecting a party sets _party, which both opens the form
 * and highlights the row. Removal needs two clicks on the same entry, tracked in _removing.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Linq;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

/// <summary>
///  Money received and money paid.
///
///  Both are the same piece of work - look at the people who owe us or whom we owe, take
///  an amount, record it - so they share a page. The kind is simply which way the money
///  moves.
///
///  One amount is typed and <see cref="MoneyService.AddAsync"/> spreads it over the
///  unpaid bills, oldest first; <see cref="MoneyService.CancelAsync"/> removes a wrong
///  entry and makes the bills due again.
/// </summary>
[Route("/money")]
public class Money : ComponentBase
{
    [Inject] private MoneyService Service { get; set; } = default!;
    [Inject] private SettingsService Settings { get; set; } = default!;
    [Inject] private Services.UiState Ui { get; set; } = default!;

    /// <summary>
    /// Only "Receipt" and "Payment" are ever assigned. The render code compares against these exact
    /// strings to choose labels and which buttons appear.
    /// </summary>
    private string _kind = "Receipt";

    /// <summary>
    /// Both lists start empty, so until Load finishes the page shows a zero total and the "Nothing
    /// is due" and "No entries yet" messages.
    /// </summary>
    private List<DueParty> _due = [];
    private List<MoneyListItem> _entries = [];

    /// <summary>
    /// Non-null means the form is open for this party. Its PartyId is also matched against each row
    /// to mark that row as selected.
    /// </summary>
    private DueParty? _party;
    /// <summary>
    /// Nullable because the number box can be emptied; Save then sends 0 and the UPI panel stays
    /// hidden.
    /// </summary>
    private decimal? _amount;
    private string _mode = "Cash";
    private string _reference = "";
    /// <summary>
    /// Id of the entry whose Remove button has been clicked once and now reads "Confirm"; null when
    /// no entry is armed.
    /// </summary>
    private int? _removing;

    protected override Task OnInitializedAsync() => Load();

    private async Task Load()
    {
        _due = await Service.DueAsync(_kind);
        // The 50 limits how many recorded entries are fetched for the lower table.
        _entries = await Service.ListAsync(_kind, 50);
    }

    private Task Switch(string kind)
    {
        _kind = kind;
        // Clearing the selection closes the form, since the party it held belongs to the other
        // direction's list.
        _party = null;
        // Drops any pending confirmation so it cannot carry over to an entry in the other
        // direction.
        _removing = null;
        return Load();
    }

    private void Select(DueParty d)
    {
        _party = d;
        // The amount is prefilled with the full balance, e.g. a party owing 1500.00 starts at
        // 1500.00. The mode is not reset, so it keeps the last choice.
        _amount = d.Balance;
        _reference = "";
    }

    private void Close() => _party = null;

    private async Task Save()
    {
        try
        {
            // The null-forgiving _party is relied on because Save is only wired to the form, which
            // renders only while _party is set. A null amount is sent as 0.
            await Service.AddAsync(_kind, _party!.PartyId, _amount ?? 0, _mode, _reference);
            Ui.Show("Saved.");
            _party = null;
        }
        catch (Exception ex)
        {
            // On failure the form stays open with the typed values, because _party is only cleared
            // after a successful AddAsync.
            Ui.Error(ex.Message);
        }

        // The lists reload whether the save succeeded or failed.
        await Load();
    }

    private async Task Remove(int id)
    {
        // The first click only arms the entry and returns. A click on a different entry re-arms
        // that one instead: click 12 sets _removing to 12, then clicking 15 moves it to 15 without
        // cancelling anything.
        if (_removing != id)
        {
            _removing = id;
            return;
        }

        try
        {
            await Service.CancelAsync(id);
            Ui.Show("Entry removed; the bills are due again.");
        }
        catch (Exception ex)
        {
            Ui.Error(ex.Message);
        }

        // Cleared after both success and failure, so a failed cancel needs two fresh clicks to
        // retry.
        _removing = null;
        await Load();
    }

    /// <summary>
    ///  Asks a person who owes us to pay.
    ///
    ///  WhatsApp's send link takes a phone number and a message as ordinary query
    ///  parameters. The number has the country code but no "+", nothing is sent, and the
    ///  person reviews and presses send - so a reminder never goes out unbidden.
    /// </summary>
    private async Task Remind(DueParty d)
    {
        // Keeps ASCII digits only and strips leading zeros. "0 12345 67890" becomes "1234567890",
        // and "+91 12345 67890" becomes "911234567890".
        var number = new string((d.Phone ?? "").Where(char.IsAsciiDigit).ToArray()).TrimStart('0');
        // A 10-digit result gets "91" in front, so "1234567890" becomes the 12-digit
        // "911234567890".
        if (number.Length == 10) number = "91" + number; // a bare Indian mobile number
        // Anything shorter than 11 or longer than 15 digits is rejected. That includes an empty
        // phone, which yields length 0.
        if (number.Length is < 11 or > 15)
        {
            Ui.Error("This customer's mobile number is not complete.");
            return;
        }

        // If no company record comes back, the name is null and the interpolation below leaves a
        // blank where it would go.
        var company = (await Settings.GetCompanyAsync())?.CompanyName;
        // The "0.00" format has no thousands separator, unlike the N2 used in the tables; it still
        // follows the current culture's decimal sign.
        var message = $"Namaste {d.Name}, Rs {d.Balance:0.00} is due at {company}. Kindly pay when convenient. Thank you.";

        // EscapeDataString percent-encodes spaces, commas and the rest of the message, so the text
        // survives as a single query value.
        var link = $"https://wa.me/{number}?text={Uri.EscapeDataString(message)}";

        // OpenAsync reports false when nothing could handle the link, and that result is turned
        // into an error notice.
        if (!await Microsoft.Maui.ApplicationModel.Launcher.Default.OpenAsync(new Uri(link)))
            Ui.Error("WhatsApp could not be opened.");
    }

    /// <summary>
    /// The markup is built by hand. Every sequence number is a fixed literal tied to its call site,
    /// because Blazor's diff matches frames by these numbers between renders. Rows inside loops
    /// repeat the same numbers and are told apart by SetKey.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Worked out once per render; it decides the button labels, whether Remind appears and
        // whether the UPI panel can show.
        var receipt = _kind == "Receipt";

        // Toolbar: which way the money moves, and the total due.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toolbar");

        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "seg");
        builder.OpenElement(4, "button");
        builder.AddAttribute(5, "type", "button");
        builder.AddAttribute(6, "class", receipt ? "on" : "");
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Switch("Receipt")));
        builder.AddContent(8, "To receive");
        builder.CloseElement();
        builder.AddMarkupContent(9, "\n        ");
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "type", "button");
        builder.AddAttribute(12, "class", _kind == "Payment" ? "on" : "");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Switch("Payment")));
        builder.AddContent(14, "To pay");
        builder.CloseElement();
        builder.CloseElement();

        builder.AddMarkupContent(15, "\n    ");
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "right");
        builder.OpenElement(18, "b");
        builder.AddMarkupContent(19, "₹ ");
        // The total is the sum of the listed balances, formatted with group separators and two
        // decimals in the current culture.
        builder.AddContent(20, _due.Sum(d => d.Balance).ToString("N2"));
        builder.CloseElement();
        builder.OpenElement(21, "span");
        builder.AddAttribute(22, "class", "muted");
        builder.AddContent(23, "due from ");
        builder.AddContent(24, _due.Count);
        builder.AddContent(25, " part");
        // Builds "party" for exactly one and "parties" for zero or more than one.
        builder.AddContent(26, _due.Count == 1 ? "y" : "ies");
        builder.CloseElement();
        builder.CloseElement();

        builder.CloseElement();
        builder.AddMarkupContent(27, "\n\n");

        builder.OpenElement(28, "div");
        builder.AddAttribute(29, "class", "split");

        builder.OpenElement(30, "div");
        builder.AddAttribute(31, "class", "grow stack");

        // Who is due.
        builder.OpenElement(32, "section");
        builder.AddAttribute(33, "class", "card table-card");
        builder.OpenElement(34, "table");
        builder.AddMarkupContent(35, "<thead><tr><th>Name</th><th class=\"num\">Bills</th><th>Oldest</th><th class=\"num\">Balance</th><th></th></tr></thead>\n                ");
        builder.OpenElement(36, "tbody");
        foreach (var d in _due)
        {
            builder.OpenElement(37, "tr");
            builder.AddAttribute(38, "class", _party?.PartyId == d.PartyId ? "selected" : "");
            // Keying by PartyId lets the renderer match rows to parties when a reload adds,
            // removes or reorders them.
            builder.SetKey(d.PartyId);

            builder.OpenElement(39, "td");
            builder.OpenElement(40, "b");
            builder.AddContent(41, d.Name);
            builder.CloseElement();
            builder.OpenElement(42, "div");
            builder.AddAttribute(43, "class", "small muted");
            builder.AddContent(44, d.Phone);
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(45, "td");
            builder.AddAttribute(46, "class", "num");
            builder.AddContent(47, d.Bills);
            builder.CloseElement();
            builder.AddMarkupContent(48, "\n                            ");

            // More than 30 days gives "bad", 8 to 30 gives "warn", and 7 or fewer gives "good".
            // For example 31 is bad, 30 is warn and 7 is good.
            var age = d.AgeDays > 30 ? "bad" : d.AgeDays > 7 ? "warn" : "good";
            builder.OpenElement(49, "td");
            builder.OpenElement(50, "span");
            builder.AddAttribute(51, "class", "badge " + age);
            builder.AddContent(52, d.AgeDays);
            builder.AddContent(53, " day(s)");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(54, "\n                            ");

            builder.OpenElement(55, "td");
            builder.AddAttribute(56, "class", "num");
            builder.AddContent(57, d.Balance.ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(58, "\n                            ");

            builder.OpenElement(59, "td");
            builder.AddAttribute(60, "class", "num");
            // Reminders are only offered when collecting money. A non-null but empty or short
            // phone still shows the button, and Remind then reports the number as incomplete.
            if (receipt && d.Phone != null)
            {
                builder.OpenElement(61, "button");
                builder.AddAttribute(62, "type", "button");
                builder.AddAttribute(63, "class", "link");
                builder.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remind(d)));
                builder.AddContent(65, "Remind");
                builder.CloseElement();
            }
            builder.OpenElement(66, "button");
            builder.AddAttribute(67, "type", "button");
            builder.AddAttribute(68, "class", "link");
            builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Select(d)));
            builder.AddContent(70, receipt ? "Receive" : "Pay");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        // The empty-state message appears beneath a table that still has its header row.
        if (_due.Count == 0)
        {
            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "class", "empty");
            builder.OpenComponent<Icon>(73);
            builder.AddComponentParameter(74, "Name", "check");
            builder.CloseComponent();
            builder.AddMarkupContent(75, "<div>Nothing is due.</div>");
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.AddMarkupContent(76, "\n\n        ");

        // Entries already recorded.
        builder.OpenElement(77, "section");
        builder.AddAttribute(78, "class", "card table-card");
        builder.OpenElement(79, "table");
        builder.AddMarkupContent(80, "<thead><tr><th>Date</th><th>Name</th><th>Mode</th><th>Reference</th><th class=\"num\">Amount</th><th></th></tr></thead>\n                ");
        builder.OpenElement(81, "tbody");
        foreach (var e in _entries)
        {
            builder.OpenElement(82, "tr");
            // Cancelled entries stay in the list with their own class, and the check below gives
            // them no Remove button.
            builder.AddAttribute(83, "class", e.Cancelled ? "cancelled" : "");
            builder.SetKey(e.Id);

            builder.OpenElement(84, "td");
            builder.AddContent(85, e.Date.ToString("dd-MM-yyyy"));
            builder.CloseElement();
            builder.OpenElement(86, "td");
            builder.AddContent(87, e.Party);
            builder.CloseElement();
            builder.OpenElement(88, "td");
            builder.AddContent(89, e.Mode);
            builder.CloseElement();
            builder.OpenElement(90, "td");
            builder.AddContent(91, e.Reference);
            builder.CloseElement();
            builder.OpenElement(92, "td");
            builder.AddAttribute(93, "class", "num");
            builder.AddContent(94, e.Amount.ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(95, "\n                            ");

            builder.OpenElement(96, "td");
            builder.AddAttribute(97, "class", "num");
            if (!e.Cancelled)
            {
                builder.OpenElement(98, "button");
                builder.AddAttribute(99, "type", "button");
                builder.AddAttribute(100, "class", "link");
                builder.AddAttribute(101, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Remove(e.Id)));
                // Only the armed entry reads "Confirm"; every other live entry keeps "Remove".
                builder.AddContent(102, _removing == e.Id ? "Confirm" : "Remove");
                builder.CloseElement();
            }
            builder.CloseElement();

            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        if (_entries.Count == 0)
            builder.AddMarkupContent(103, "<div class=\"empty\">No entries yet.</div>");
        builder.CloseElement();

        builder.CloseElement();

        // The form for the selected party.
        if (_party != null)
        {
            builder.OpenElement(104, "form");
            builder.AddAttribute(105, "class", "card aside");
            // The Save button in the markup below is a submit button, so pressing it raises this
            // form's submit and calls Save.
            builder.AddAttribute(106, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Save));

            builder.OpenElement(107, "h3");
            builder.AddContent(108, receipt ? "Money received" : "Money paid");
            builder.CloseElement();
            builder.AddMarkupContent(109, "\n            ");

            builder.OpenElement(110, "p");
            builder.AddAttribute(111, "class", "muted");
            builder.AddContent(112, _party.Name);
            builder.AddMarkupContent(113, " · due ₹ ");
            builder.AddContent(114, _party.Balance.ToString("N2"));
            builder.CloseElement();
            builder.AddMarkupContent(115, "\n            ");

            builder.OpenElement(116, "label");
            builder.AddContent(117, "Amount");
            builder.OpenElement(118, "input");
            builder.AddAttribute(119, "type", "number");
            builder.AddAttribute(120, "step", "any");
            builder.AddAttribute(121, "min", "0");
            // Invariant culture keeps "." as the decimal separator, which is what a number input
            // uses regardless of the device's culture.
            builder.AddAttribute(122, "value", BindConverter.FormatValue(_amount, CultureInfo.InvariantCulture));
            // The binder writes the parsed value into _amount on change; an emptied box gives
            // null.
            builder.AddAttribute(123, "onchange", EventCallback.Factory.CreateBinder(this, (decimal? value) => _amount = value, _amount, CultureInfo.InvariantCulture));
            // Tells the renderer that the browser itself changes "value", so the attribute is
            // treated as two-way rather than re-applied blindly.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(124, "\n            ");

            builder.OpenElement(125, "label");
            builder.AddContent(126, "Mode");
            builder.OpenElement(127, "select");
            builder.AddAttribute(128, "value", BindConverter.FormatValue(_mode));
            builder.AddAttribute(129, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _mode = value, _mode));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(130, "option");
            builder.AddContent(131, "Cash");
            builder.CloseElement();
            builder.OpenElement(132, "option");
            builder.AddContent(133, "UPI");
            builder.CloseElement();
            builder.OpenElement(134, "option");
            builder.AddContent(135, "Bank");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The UPI panel needs UPI mode, a receipt and a positive amount. A null amount makes
            // the comparison false, so the panel stays hidden.
            if (_mode == "UPI" && receipt && _amount > 0)
            {
                builder.OpenComponent<UpiPay>(136);
                // _amount cannot be null here because the comparison above was true.
                builder.AddComponentParameter(137, "Amount", _amount.Value);
                builder.CloseComponent();
            }

            builder.OpenElement(138, "label");
            builder.AddContent(139, "Reference (optional)");
            builder.OpenElement(140, "input");
            builder.AddAttribute(141, "value", BindConverter.FormatValue(_reference));
            builder.AddAttribute(142, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => _reference = value, _reference));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(143, "\n            ");
            // The note repeats the service's allocation rule next to the amount so the user sees
            // it before saving.
            builder.AddMarkupContent(144, "<p class=\"small muted\">It is applied to the oldest bill first.</p>\n            ");

            builder.OpenElement(145, "div");
            builder.AddAttribute(146, "class", "row end");
            builder.OpenElement(147, "button");
            builder.AddAttribute(148, "type", "button");
            builder.AddAttribute(149, "class", "btn");
            // Close only clears the selection. The typed amount and reference are left in place,
            // but the next Select overwrites them.
            builder.AddAttribute(150, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(151, "Close");
            builder.CloseElement();
            builder.AddMarkupContent(152, "\n                ");
            builder.AddMarkupContent(153, "<button type=\"submit\" class=\"btn primary\">Save</button>");
            builder.CloseElement();

            builder.CloseElement();
        }

        // Closes the split container. Together with the earlier closes, this balances every
        // element opened above.
        builder.CloseElement();
    }
}
