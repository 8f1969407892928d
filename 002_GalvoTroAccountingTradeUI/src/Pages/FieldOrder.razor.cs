/*
 * Blazor page for taking a phone order: picking a customer loads a credit summary, and each
 * product added becomes a local line whose customer-specific rate is fetched for display.
 * BuildRenderTree and RenderBody draw the page by hand, and the shared fields customerId, credit,
 * lines, saved and mine decide which sections appear. Saving posts only product ids and quantities
 * with a per-order request key, then shows the priced result the server returns and reloads the
 * recent orders. Api, Run, Busy, Error and Notice come from the TradeScreen base.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;

namespace GalvoTro.Accounting.Trade.UI.Pages;

[Route("/trade/order")]
public class FieldOrder : TradeScreen
{
    /// <summary>
    /// Order lines being edited. Each product appears at most once because AddAsync raises the
    /// quantity of an existing line instead of adding a second one.
    /// </summary>
    private readonly List<Line> lines = new();
    /// <summary>
    /// Result of the last successful save, shown as a priced table. Picking a customer or adding an
    /// item sets it back to null, which hides the table.
    /// </summary>
    private FieldOrderResult? saved;
    /// <summary>
    /// Recent orders from api/trade/field-orders. A failed load leaves the previous list in place.
    /// </summary>
    private List<FieldOrderResult> mine = new();
    private CreditCheckDto? credit;
    private Lookup? customerBox;
    private Lookup? productBox;
    /// <summary>
    /// Zero means no customer is picked; the item section renders only when this is above zero.
    /// </summary>
    private int customerId;
    /// <summary>
    /// Sent as ClientRequestId and replaced only after a successful save, so retries of the same
    /// order send the same key. The "N" format gives 32 hex digits with no hyphens.
    /// </summary>
    private string requestKey = Guid.NewGuid().ToString("N");
    private string? notes;

    /// <summary>
    /// Client-side draft line. Rate is shown to the user but never sent; the server prices the
    /// order itself.
    /// </summary>
    private sealed class Line
    {
        public string Name = "";
        public int ProductId;
        public decimal Quantity { get; set; } = 1;
        /// <summary>
        /// Null means no customer-specific rate was found, or the lookup failed, and the line shows
        /// "Normal rate".
        /// </summary>
        public decimal? Rate;
    }

    /// <summary>
    /// The hard-coded sequence numbers here and in RenderBody must stay fixed for each source
    /// position, because Blazor compares them between renders to match elements.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "Take an order")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<TradePage>(4);
        builder.AddComponentParameter(5, "Title", "Take an order");
        builder.AddComponentParameter(6, "Subtitle", "For the salesman on the phone. Rates, discounts and GST are applied on saving; the office confirms the order.");
        // Error, Notice and Busy are read from the base class on every render, so the wrapper
        // reflects the current state of Run.
        builder.AddComponentParameter(7, "Error", Error);
        builder.AddComponentParameter(8, "Notice", Notice);
        builder.AddComponentParameter(9, "Loading", Busy);
        builder.AddAttribute(10, "ChildContent", (RenderFragment)RenderBody);
        builder.CloseComponent();
    }

    private void RenderBody(RenderTreeBuilder b)
    {
        b.OpenElement(11, "section");
        b.AddAttribute(12, "class", "tr-card");
        b.OpenComponent<Lookup>(13);
        b.AddComponentParameter(14, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, PickCustomerAsync));
        b.AddComponentReferenceCapture(15, value => customerBox = (Lookup)value);
        b.CloseComponent();
        // The credit block renders only after a successful credit check for the picked customer. A
        // null Limit is shown as "-".
        if (credit is not null)
        {
            b.OpenElement(16, "div");
            b.AddAttribute(17, "class", "tr-stats");
            b.OpenElement(18, "div");
            b.AddMarkupContent(19, "<span>Outstanding</span>");
            b.OpenElement(20, "b");
            b.AddContent(21, TradeFormat.Money(credit.Outstanding));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(22, "\n                ");
            b.OpenElement(23, "div");
            b.AddMarkupContent(24, "<span>Overdue</span>");
            b.OpenElement(25, "b");
            b.AddContent(26, TradeFormat.Money(credit.Overdue));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(27, "\n                ");
            b.OpenElement(28, "div");
            b.AddMarkupContent(29, "<span>Limit</span>");
            b.OpenElement(30, "b");
            b.AddContent(31, credit.Limit is decimal limit ? TradeFormat.Money(limit) : "-");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }
        b.CloseElement();

        if (customerId > 0)
        {
            b.OpenElement(32, "section");
            b.AddAttribute(33, "class", "tr-card");
            b.OpenComponent<Lookup>(34);
            b.AddComponentParameter(35, "Label", "Add item");
            b.AddComponentParameter(36, "Url", "api/CommercialMasters/products");
            b.AddComponentParameter(37, "NameField", "productName");
            b.AddComponentParameter(38, "CodeField", "productCode");
            b.AddComponentParameter(39, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, AddAsync));
            b.AddComponentReferenceCapture(40, value => productBox = (Lookup)value);
            b.CloseComponent();
            // A line added on one render appears here on the next; SetKey below ties each row to
            // its Line object, so removing a middle line leaves the other rows' inputs in place.
            foreach (var line in lines)
            {
                b.OpenElement(41, "div");
                b.AddAttribute(42, "class", "tr-row tr-between");
                b.SetKey(line);
                b.OpenElement(43, "div");
                b.OpenElement(44, "b");
                b.AddContent(45, line.Name);
                b.CloseElement();
                b.OpenElement(46, "div");
                b.AddAttribute(47, "class", "tr-muted");
                b.AddContent(48, line.Rate is decimal rate ? "Your customer's rate " + TradeFormat.Money(rate) : "Normal rate");
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(49, "\n                    ");
                b.OpenElement(50, "div");
                b.AddAttribute(51, "class", "tr-row");
                b.OpenElement(52, "input");
                b.AddAttribute(53, "type", "number");
                b.AddAttribute(54, "min", "0");
                b.AddAttribute(55, "step", "any");
                b.AddAttribute(56, "aria-label", "Quantity of " + line.Name);
                b.AddAttribute(57, "style", "width:100px");
                // Quantity is formatted and parsed with the invariant culture, so a decimal point
                // is always expected, for example "1.5".
                b.AddAttribute(58, "value", BindConverter.FormatValue(line.Quantity, CultureInfo.InvariantCulture));
                b.AddAttribute(59, "onchange", EventCallback.Factory.CreateBinder(this, value => line.Quantity = value, line.Quantity, CultureInfo.InvariantCulture));
                b.SetUpdatesAttributeName("value");
                b.CloseElement();
                b.AddMarkupContent(60, "\n                        ");
                b.OpenElement(61, "button");
                b.AddAttribute(62, "type", "button");
                b.AddAttribute(63, "class", "tr-btn tr-small tr-danger");
                // Removing by reference is safe here because each product has exactly one Line
                // object.
                b.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { lines.Remove(line); }));
                b.AddContent(65, "Remove");
                b.CloseElement();
                b.CloseElement();
                b.CloseElement();
            }
            if (lines.Count > 0)
            {
                b.OpenElement(66, "label");
                b.AddContent(67, "Note ");
                b.OpenElement(68, "input");
                b.AddAttribute(69, "maxlength", "500");
                b.AddAttribute(70, "value", BindConverter.FormatValue(notes));
                b.AddAttribute(71, "onchange", EventCallback.Factory.CreateBinder(this, value => notes = value, notes));
                b.SetUpdatesAttributeName("value");
                b.CloseElement();
                b.CloseElement();
                b.AddMarkupContent(72, "\n                ");
                b.OpenElement(73, "button");
                b.AddAttribute(74, "class", "tr-btn tr-primary");
                // The button is disabled while a call is running or when any line has a quantity
                // of zero or less. For example, lines with quantities 2 and 0 keep it disabled
                // until the 0 is changed.
                b.AddAttribute(75, "disabled", Busy || lines.Any(l => l.Quantity <= 0));
                b.AddAttribute(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                b.AddContent(77, "Save order (");
                b.AddContent(78, lines.Count);
                b.AddContent(79, " item");
                // Gives "Save order (1 item)" for one line and "Save order (3 items)" for three.
                b.AddContent(80, lines.Count == 1 ? "" : "s");
                b.AddContent(81, ")");
                b.CloseElement();
            }
            b.CloseElement();
        }

        if (saved is not null)
        {
            b.OpenElement(82, "section");
            b.AddAttribute(83, "class", "tr-card");
            b.OpenElement(84, "h2");
            b.AddContent(85, "Order ");
            b.AddContent(86, saved.DocumentNo);
            b.AddContent(87, " - ");
            b.AddContent(88, TradeFormat.Money(saved.GrandTotal));
            b.CloseElement();
            b.AddMarkupContent(89, "\n            ");
            b.OpenElement(90, "div");
            b.AddAttribute(91, "class", "tr-scroll");
            b.OpenElement(92, "table");
            b.AddMarkupContent(93, "<thead><tr><th>Item</th><th class=\"tr-num\">Qty</th><th class=\"tr-num\">Rate</th><th class=\"tr-num\">Discount</th><th class=\"tr-num\">GST</th><th class=\"tr-num\">Amount</th></tr></thead>\n                    ");
            b.OpenElement(94, "tbody");
            // These rates, discounts, GST and net amounts come from the server result, not from
            // the local Line rates.
            foreach (var p in saved.Lines)
            {
                b.OpenElement(95, "tr");
                b.OpenElement(96, "td");
                b.AddAttribute(97, "class", "tr-wrap");
                b.AddContent(98, p.ProductName);
                b.CloseElement();
                b.OpenElement(99, "td");
                b.AddAttribute(100, "class", "tr-num");
                b.AddContent(101, TradeFormat.Qty(p.Quantity));
                b.CloseElement();
                b.OpenElement(102, "td");
                b.AddAttribute(103, "class", "tr-num");
                b.AddContent(104, TradeFormat.Money(p.Rate));
                b.CloseElement();
                b.OpenElement(105, "td");
                b.AddAttribute(106, "class", "tr-num");
                b.AddContent(107, TradeFormat.Money(p.Discount));
                b.CloseElement();
                b.OpenElement(108, "td");
                b.AddAttribute(109, "class", "tr-num");
                b.AddContent(110, TradeFormat.Money(p.Tax));
                b.CloseElement();
                b.OpenElement(111, "td");
                b.AddAttribute(112, "class", "tr-num");
                b.AddContent(113, TradeFormat.Money(p.Net));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        if (mine.Count > 0)
        {
            b.OpenElement(114, "section");
            b.AddAttribute(115, "class", "tr-card");
            b.AddMarkupContent(116, "<h2>My recent orders</h2>");
            foreach (var s in mine)
            {
                b.OpenElement(117, "div");
                b.AddAttribute(118, "class", "tr-row tr-between");
                b.OpenElement(119, "span");
                b.AddContent(120, s.DocumentNo);
                b.AddContent(121, " - ");
                b.AddContent(122, s.CustomerName);
                b.AddContent(123, " ");
                b.OpenElement(124, "span");
                b.AddAttribute(125, "class", "tr-muted");
                b.AddContent(126, TradeFormat.Date(s.DocumentDate));
                b.AddContent(127, ", ");
                b.AddContent(128, s.Status);
                b.CloseElement();
                b.CloseElement();
                b.OpenElement(129, "b");
                b.AddContent(130, TradeFormat.Money(s.GrandTotal));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>
    /// Only the recent-orders list is loaded at start; nothing else is fetched until a customer is
    /// picked.
    /// </summary>
    protected override Task OnInitializedAsync() => LoadMineAsync();

    private async Task LoadMineAsync()
    {
        var r = await Api.GetAsync<List<FieldOrderResult>>("api/trade/field-orders");
        // A null Data on success becomes an empty list, so the recent-orders section is hidden
        // rather than failing.
        if (r.Success) { mine = r.Data ?? new(); }
    }

    async Task PickCustomerAsync(Lookup.Item? c)
    {
        // A null pick, such as a cleared lookup, sets customerId to 0. The credit and saved result
        // are dropped, but the draft lines are kept for the next customer.
        customerId = c?.Id ?? 0;
        credit = null;
        saved = null;
        if (customerId == 0) { return; }
        // The credit check is called with amount=0, so it reports the customer's current position
        // without weighing a new order.
        var r = await Api.GetAsync<CreditCheckDto>(
            $"api/Credit/check?customerId={customerId}&amount=0");
        if (r.Success) { credit = r.Data; }
        // Re-fetch the rate of each line for the new customer.
        foreach (var l in lines.ToList()) { await RateAsync(l); }
    }

    private async Task RateAsync(Line line)
    {
        var r = await Api.GetAsync<List<RateDto>>(
            $"api/trade/rates?customerId={customerId}&productId={line.ProductId}");
        // Only the first rate returned is used. An empty list, a null Data or a failed call all
        // give null, which is shown as the normal rate.
        line.Rate = r.Success ? r.Data?.FirstOrDefault()?.Rate : null;
    }

    async Task AddAsync(Lookup.Item? p)
    {
        if (p is null) { return; }
        var existing = lines.FirstOrDefault(l => l.ProductId == p.Id);
        // A repeat pick adds one to the quantity, so picking the same product three times gives
        // quantity 3. The rate is not fetched again.
        if (existing is not null) { existing.Quantity++; }
        else
        {
            var line = new Line { ProductId = p.Id, Name = p.Name };
            lines.Add(line);
            // The line is added before its rate arrives, so it first shows "Normal rate" until
            // RateAsync sets Rate.
            await RateAsync(line);
        }
        saved = null;
        // productBox is set only once the item lookup has rendered, hence the null check before
        // clearing it for the next pick.
        productBox?.Clear();
    }

    private async Task SaveAsync()
    {
        // Only ProductId and Quantity go into each request line; the customer rate shown on screen
        // plays no part in the saved price.
        var request = new FieldOrderRequest
        {
            CustomerId = customerId,
            Notes = notes,
            ClientRequestId = requestKey,
            Lines = lines.Select(l => new FieldOrderLine { ProductId = l.ProductId, Quantity = l.Quantity }).ToList()
        };

        var result = await Run(
            () => Api.PostAsync<FieldOrderResult>("api/trade/field-orders", request),
            "Order saved.");
        // When Run gives null, the lines, note and request key are left as they are, so pressing
        // Save again resends the same ClientRequestId.
        if (result is null) { return; }

        saved = result;
        lines.Clear();
        notes = null;
        // A new key is created only after success, so the next order is sent as a separate
        // request. customerId and credit stay set, so another order for the same customer can
        // start at once.
        requestKey = Guid.NewGuid().ToString("N");
        await LoadMineAsync();
    }
}
