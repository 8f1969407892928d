/*
 * Builds a payment-reminder page from a dues list fetched from the server, and shows one card per
 * customer with their totals, send actions and an expandable bill table. The overdue-only checkbox
 * fetches the list again from the server. The search box filters the loaded list in memory on
 * every keystroke. The WhatsApp, call and copy actions each post a reminder log through LogAsync;
 * when the post succeeds, the customer's LastReminderOn is stamped locally. The fields list,
 * overdueOnly, search and open are shared between rendering and the event handlers, and every
 * handler change leads to a rerender.
 */
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.Trade.UI.Pages;

[Route("/trade/dues")]
public class Dues : TradeScreen
{
    /// <summary>
    /// Used only by CopyAsync, to reach the browser clipboard.
    /// </summary>
    [Inject] private IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// Null until the first load finishes; until then rendering stops after the filter bar, so
    /// Shown is never evaluated.
    /// </summary>
    private DueListDto? list;
    /// <summary>
    /// Starts true, so the first fetch asks only for overdue customers.
    /// </summary>
    private bool overdueOnly = true;
    private string search = "";
    /// <summary>
    /// CustomerId of the expanded card, or 0 when no card is expanded, so at most one bill table
    /// shows at a time.
    /// </summary>
    private int open;

    /// <summary>
    /// Trims the search text and matches it anywhere in the name, ignoring case; blank or
    /// whitespace-only text shows everyone. The result is capped at the first 100 matches in list
    /// order.
    /// </summary>
    private IEnumerable<DuePartyDto> Shown =>
        list!.Parties.Where(p => search.Trim().Length == 0
            || p.Name.Contains(search.Trim(), StringComparison.OrdinalIgnoreCase)).Take(100);

    /// <summary>
    /// Each call site keeps a fixed sequence number, which the renderer's diff uses to match frames
    /// between renders, so loops and conditional blocks reuse the same numbers on every pass.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "Payment reminders")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");

        builder.OpenComponent<TradePage>(4);
        builder.AddComponentParameter(5, "Title", "Payment reminders");
        builder.AddComponentParameter(6, "Subtitle", "Who owes what, bill by bill. You press send.");
        builder.AddComponentParameter(7, "Error", Error);
        builder.AddComponentParameter(8, "Notice", Notice);
        builder.AddComponentParameter(9, "Loading", Busy);
        // Runs on each render of the page content, so it reads the current field values every
        // time.
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(b =>
        {
            // Unlike search, the overdue filter is applied by the server, so changing it sets the
            // field and then reloads.
            Func<bool, Task> setOverdueOnly = async value =>
            {
                overdueOnly = value;
                await LoadAsync();
            };

            b.OpenElement(11, "section");
            b.AddAttribute(12, "class", "tr-card tr-row");
            b.OpenElement(13, "label");
            b.AddAttribute(14, "class", "tr-check");
            b.OpenElement(15, "input");
            b.AddAttribute(16, "type", "checkbox");
            b.AddAttribute(17, "checked", overdueOnly);
            b.AddAttribute(18, "onchange", EventCallback.Factory.CreateBinder(this, setOverdueOnly, overdueOnly));
            // Tells the renderer that the browser changes checked by itself, which keeps the diff
            // consistent with the live checkbox.
            b.SetUpdatesAttributeName("checked");
            b.CloseElement();
            b.AddContent(19, " Overdue only");
            b.CloseElement();
            b.AddMarkupContent(20, "\n        ");
            b.OpenElement(21, "label");
            b.AddContent(22, "Search ");
            b.OpenElement(23, "input");
            b.AddAttribute(24, "placeholder", "Customer name");
            b.AddAttribute(25, "value", search);
            // Updates search on every keystroke; the rerender refilters Shown without any server
            // call.
            b.AddAttribute(26, "oninput", EventCallback.Factory.CreateBinder(this, value => search = value, search));
            b.SetUpdatesAttributeName("value");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            if (list == null)
            {
                return;
            }

            b.OpenElement(27, "div");
            b.AddAttribute(28, "class", "tr-stats");
            b.OpenElement(29, "div");
            b.AddMarkupContent(30, "<span>Outstanding</span>");
            b.OpenElement(31, "b");
            b.AddContent(32, TradeFormat.Money(list.Outstanding));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(33, "\n            ");
            b.OpenElement(34, "div");
            b.AddMarkupContent(35, "<span>Overdue</span>");
            b.OpenElement(36, "b");
            b.AddContent(37, TradeFormat.Money(list.Overdue));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(38, "\n            ");
            b.OpenElement(39, "div");
            b.AddMarkupContent(40, "<span>Customers</span>");
            b.OpenElement(41, "b");
            // Counts all loaded parties, not the search-filtered or capped set.
            b.AddContent(42, list.Parties.Count);
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();

            // Appears only when the server returned no parties; a search that matches nobody shows
            // no message.
            if (list.Parties.Count == 0)
            {
                b.AddMarkupContent(43, "<div class=\"tr-muted\">Nothing to collect.</div>");
            }

            foreach (var p in Shown)
            {
                b.OpenElement(44, "section");
                b.AddAttribute(45, "class", "tr-card");
                // Keying by CustomerId lets the renderer keep each card's elements when filtering
                // removes or shifts cards.
                b.SetKey(p.CustomerId);

                b.OpenElement(46, "div");
                b.AddAttribute(47, "class", "tr-row tr-between");
                b.OpenElement(48, "button");
                b.AddAttribute(49, "type", "button");
                b.AddAttribute(50, "class", "tr-link");
                // Toggles the card. For example, with open = 7, clicking customer 7 sets 0 and
                // closes it, while clicking customer 9 sets 9 and closes 7.
                b.AddAttribute(51, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                    () => { open = open == p.CustomerId ? 0 : p.CustomerId; }));
                b.AddAttribute(52, "aria-expanded", open == p.CustomerId ? "true" : "false");
                b.OpenElement(53, "b");
                b.AddContent(54, p.Name);
                b.CloseElement();
                b.AddContent(55, " ");
                b.OpenElement(56, "span");
                b.AddAttribute(57, "class", "tr-muted");
                b.AddContent(58, p.Bills.Count);
                b.AddContent(59, " bill(s)");
                // The lateness suffix is added only when OldestOverdueDays is positive.
                b.AddContent(60, p.OldestOverdueDays > 0 ? $", oldest {p.OldestOverdueDays} days late" : "");
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(61, "\n                    ");
                b.OpenElement(62, "div");
                b.AddAttribute(63, "class", "tr-right");
                b.OpenElement(64, "b");
                b.AddContent(65, TradeFormat.Money(p.Outstanding));
                b.CloseElement();
                if (p.Overdue > 0m)
                {
                    b.OpenElement(66, "div");
                    b.AddAttribute(67, "class", "tr-late");
                    b.AddContent(68, "Overdue ");
                    b.AddContent(69, TradeFormat.Money(p.Overdue));
                    b.CloseElement();
                }
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(70, "\n                ");

                b.OpenElement(71, "div");
                b.AddAttribute(72, "class", "tr-row");
                b.OpenElement(73, "a");
                b.AddAttribute(74, "class", "tr-btn tr-primary");
                // The link opens in a new tab, and the click also logs a WhatsApp reminder; the
                // navigation itself is not prevented.
                b.AddAttribute(75, "href", p.WhatsAppUrl);
                b.AddAttribute(76, "target", "_blank");
                b.AddAttribute(77, "rel", "noopener");
                b.AddAttribute(78, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LogAsync(p, WhatsApp)));
                b.AddContent(79, WhatsApp);
                b.CloseElement();
                b.AddMarkupContent(80, "\n                    ");
                b.OpenElement(81, "button");
                b.AddAttribute(82, "type", "button");
                b.AddAttribute(83, "class", "tr-btn");
                b.AddAttribute(84, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => CopyAsync(p)));
                b.AddContent(85, "Copy message");
                b.CloseElement();
                // The call link is shown only for a non-blank phone number.
                if (!string.IsNullOrWhiteSpace(p.Phone))
                {
                    b.OpenElement(86, "a");
                    b.AddAttribute(87, "class", "tr-btn");
                    b.AddAttribute(88, "href", "tel:" + p.Phone);
                    b.AddAttribute(89, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => LogAsync(p, Call)));
                    b.AddContent(90, "Call ");
                    b.AddContent(91, p.Phone);
                    b.CloseElement();
                }
                if (p.LastReminderOn is DateTime last)
                {
                    b.OpenElement(92, "span");
                    b.AddAttribute(93, "class", "tr-muted");
                    b.AddContent(94, "Last reminded ");
                    // The value is stored as UtcNow by LogAsync and shown here in local time as,
                    // for example, "05 Mar, 14:30".
                    b.AddContent(95, last.ToLocalTime().ToString("dd MMM, HH:mm"));
                    b.CloseElement();
                }
                if (p.Interest > 0m)
                {
                    b.OpenElement(96, "span");
                    b.AddAttribute(97, "class", "tr-muted");
                    b.AddContent(98, "Interest so far ");
                    b.AddContent(99, TradeFormat.Money(p.Interest));
                    b.CloseElement();
                }
                b.CloseElement();

                // The bill table renders only for the card whose id matches open.
                if (open == p.CustomerId)
                {
                    b.OpenElement(100, "div");
                    b.AddAttribute(101, "class", "tr-scroll");
                    b.OpenElement(102, "table");
                    b.AddMarkupContent(103, "<thead><tr><th>Bill</th><th>Date</th><th>Due</th><th class=\"tr-num\">Days late</th><th class=\"tr-num\">Balance</th></tr></thead>\n                            ");
                    b.OpenElement(104, "tbody");
                    foreach (var bill in p.Bills)
                    {
                        b.OpenElement(105, "tr");
                        b.OpenElement(106, "td");
                        b.AddContent(107, bill.DocumentNo);
                        b.CloseElement();
                        b.OpenElement(108, "td");
                        b.AddContent(109, TradeFormat.Date(bill.DocumentDate));
                        b.CloseElement();
                        b.OpenElement(110, "td");
                        b.AddContent(111, TradeFormat.Date(bill.DueDate));
                        b.CloseElement();
                        b.OpenElement(112, "td");
                        b.AddAttribute(113, "class", "tr-num");
                        // Shows "-" for bills that are not late instead of a zero or negative
                        // count.
                        b.AddContent(114, bill.OverdueDays > 0 ? bill.OverdueDays.ToString() : "-");
                        b.CloseElement();
                        b.OpenElement(115, "td");
                        b.AddAttribute(116, "class", "tr-num");
                        b.AddContent(117, TradeFormat.Money(bill.Balance));
                        b.CloseElement();
                        b.CloseElement();
                    }
                    b.CloseElement();
                    b.CloseElement();
                    b.CloseElement();
                }

                b.CloseElement();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Loads once on first initialisation; afterwards only the checkbox triggers a reload.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadAsync();

    private async Task LoadAsync()
    {
        // Writes the flag as lowercase true or false explicitly rather than with bool.ToString.
        // The result of Run replaces list.
        list = await Run(() => Api.GetAsync<DueListDto>(
            "api/Credit/dues?overdueOnly=" + (overdueOnly ? "true" : "false")));
    }

    private async Task CopyAsync(DuePartyDto p)
    {
        try
        {
            // Copies the server-prepared Message text through the browser's
            // navigator.clipboard.writeText.
            await JS.InvokeVoidAsync("navigator.clipboard.writeText", p.Message);
        }
        catch (JSException)
        {
            // When the browser refuses, the error is shown and the copy is neither logged nor
            // reported as done.
            Error = "This device did not allow copying.";
            return;
        }
        // The notice is set only after the log call has been awaited.
        await LogAsync(p, "Copy");
        Notice = "Message for " + p.Name + " copied.";
    }

    private async Task LogAsync(DuePartyDto p, string channel)
    {
        // Records the channel and the customer's current Outstanding amount.
        var r = await Api.PostAsync<bool>("api/Credit/reminders", new ReminderSentRequest
        {
            CustomerId = p.CustomerId, Channel = channel, Amount = p.Outstanding
        });
        if (r.Success)
        {
            // Updates the shown "Last reminded" time without a reload; when r.Success is false,
            // nothing on the page changes.
            p.LastReminderOn = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Sent to the server as the channel value; WhatsApp also serves as the button label.
    /// </summary>
    private const string WhatsApp = "WhatsApp";
    private const string Call = "Call";
}
