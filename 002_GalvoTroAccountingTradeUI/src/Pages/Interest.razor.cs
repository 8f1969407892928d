/*
 * Shows overdue interest on bills for a date span and a rate, one card per customer, and posts
 * nothing. The inputs bind straight into the from, to, rate and customerId fields, and nothing is
 * fetched until the button runs LoadAsync. LoadAsync builds a query string from those fields and
 * stores the returned InterestReportDto in report. Each render then draws the report from that
 * field. Until the first load, or after a load that returns null, only the form is shown.
 */
namespace GalvoTro.Accounting.Trade.UI.Pages;

using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Linq;

/// <summary>
/// The working sheet for overdue interest: a date span, a rate, and the
/// interest each overdue bill carries, grouped by customer.  Nothing is
/// posted; charging it is done with a debit note.
/// </summary>
[Route("/trade/interest")]
public class Interest : TradeScreen
{
    /// <summary>
    /// Start of the financial year that contains today, taken as 1 April. In February the year is
    /// last year's. In May it is this year's.
    /// </summary>
    DateOnly from = new(DateTime.Today.Month >= 4 ? DateTime.Today.Year : DateTime.Today.Year - 1, 4, 1);
    DateOnly to = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Null means no rate is sent, so the server chooses one, as the "From credit rule" placeholder
    /// says.
    /// </summary>
    decimal? rate;
    /// <summary>
    /// Set by the customer Lookup. A null pick clears it, so the report covers all customers again.
    /// </summary>
    int? customerId;
    InterestReportDto? report;

    /// <summary>
    /// Wraps the sheet in TradePage and passes it the base screen's Error, Notice and Busy state,
    /// so errors and the loading state show in the page frame. The sequence numbers are fixed
    /// constants, which lets Blazor diff renders correctly.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "Overdue interest")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<TradePage>(4);
        builder.AddComponentParameter(5, "Title", "Overdue interest");
        builder.AddComponentParameter(6, "Subtitle", "A working sheet only - nothing is posted to the books. Raise a debit note to charge it.");
        builder.AddComponentParameter(7, "Error", this.Error);
        builder.AddComponentParameter(8, "Notice", this.Notice);
        builder.AddComponentParameter(9, "Loading", this.Busy);
        builder.AddAttribute(10, "ChildContent", new RenderFragment(this.RenderSheet));
        builder.CloseComponent();
    }

    void RenderSheet(RenderTreeBuilder b)
    {
        b.OpenElement(11, "section");
        b.AddAttribute(12, "class", "tr-card");
        b.OpenElement(13, "div");
        b.AddAttribute(14, "class", "tr-grid");

        b.OpenElement(15, "label");
        b.AddContent(16, "Payments received from ");
        b.OpenElement(17, "input");
        b.AddAttribute(18, "type", "date");
        // HTML date inputs read and write yyyy-MM-dd whatever the browser's locale, so both the
        // formatted value and the binder use that format with the invariant culture.
        b.AddAttribute(19, "value", BindConverter.FormatValue(this.from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        b.AddAttribute(20, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly v) => this.from = v, this.from, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        // Tells the renderer that the browser changes "value" itself, so the binding stays in step
        // with what the user typed.
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(21, "\n            ");

        b.OpenElement(22, "label");
        b.AddContent(23, "Up to ");
        b.OpenElement(24, "input");
        b.AddAttribute(25, "type", "date");
        b.AddAttribute(26, "value", BindConverter.FormatValue(this.to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        b.AddAttribute(27, "onchange", EventCallback.Factory.CreateBinder(this, (DateOnly v) => this.to = v, this.to, "yyyy-MM-dd", CultureInfo.InvariantCulture));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(28, "\n            ");

        b.OpenElement(29, "label");
        b.AddContent(30, "Rate (% a year) ");
        b.OpenElement(31, "input");
        b.AddAttribute(32, "type", "number");
        b.AddAttribute(33, "min", "0");
        b.AddAttribute(34, "max", "100");
        b.AddAttribute(35, "step", "0.01");
        b.AddAttribute(36, "placeholder", "From credit rule");
        b.AddAttribute(37, "value", BindConverter.FormatValue(this.rate, CultureInfo.InvariantCulture));
        // An emptied box binds back to null, which drops the rate from the next request.
        b.AddAttribute(38, "onchange", EventCallback.Factory.CreateBinder(this, (decimal? v) => this.rate = v, this.rate, CultureInfo.InvariantCulture));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(39, "\n        ");

        b.OpenComponent<Lookup>(40);
        b.AddComponentParameter(41, "Label", "Customer (optional)");
        b.AddComponentParameter(42, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, (Lookup.Item? i) => { this.customerId = i?.Id; }));
        b.CloseComponent();
        b.AddMarkupContent(43, "\n        ");

        b.OpenElement(44, "button");
        b.AddAttribute(45, "class", "tr-btn tr-primary");
        // Blocks a second click while a load is running.
        b.AddAttribute(46, "disabled", this.Busy);
        b.AddAttribute(47, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.LoadAsync));
        b.AddContent(48, "Show interest");
        b.CloseElement();
        b.CloseElement();

        // Before any load there is nothing to summarise, so only the form is drawn.
        if (this.report is null)
        {
            return;
        }

        b.OpenElement(49, "div");
        b.AddAttribute(50, "class", "tr-stats");
        b.OpenElement(51, "div");
        b.AddMarkupContent(52, "<span>Total interest</span>");
        b.OpenElement(53, "b");
        b.AddContent(54, TradeFormat.Money(this.report.Total));
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(55, "\n            ");
        b.OpenElement(56, "div");
        b.AddMarkupContent(57, "<span>Rate</span>");
        b.OpenElement(58, "b");
        b.AddContent(59, TradeFormat.Qty(this.report.Rate));
        b.AddContent(60, "% a year");
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(61, "\n            ");
        b.OpenElement(62, "div");
        b.AddMarkupContent(63, "<span>Free days</span>");
        b.OpenElement(64, "b");
        // Rendered raw as the report gives it; the screen does not use this value in any sum.
        b.AddContent(65, this.report.GraceDays);
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        // A rate of zero or less comes first because with no rate, an empty Lines list would be
        // misleading. The warning points to both places a rate can come from. If Lines is not
        // empty, the groups below still render under the warning.
        if (this.report.Rate <= 0)
        {
            b.AddMarkupContent(66, "<div class=\"tr-msg tr-warn\">Set an interest rate in <a href=\"/trade/credit\">Credit control</a> or type one above.</div>");
        }
        else if (this.report.Lines.Count == 0)
        {
            b.AddMarkupContent(67, "<div class=\"tr-muted\">No overdue amount carries interest for these dates.</div>");
        }

        // Groups by the id and name together, so two customers with the same name stay apart.
        // GroupBy keeps the order in which each customer first appears in Lines, so cards follow
        // the server's order. The header total is the sum of the Interest values in that group.
        foreach (var customer in this.report.Lines.GroupBy(l => (l.CustomerId, l.CustomerName)))
        {
            b.OpenElement(68, "section");
            b.AddAttribute(69, "class", "tr-card");
            b.OpenElement(70, "div");
            b.AddAttribute(71, "class", "tr-row tr-between");
            b.OpenElement(72, "b");
            b.AddContent(73, customer.Key.CustomerName);
            b.CloseElement();
            b.OpenElement(74, "b");
            b.AddContent(75, TradeFormat.Money(customer.Sum(l => l.Interest)));
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(76, "\n                ");
            b.OpenElement(77, "div");
            b.AddAttribute(78, "class", "tr-scroll");
            b.OpenElement(79, "table");
            // The blank header cell sits over the Kind column.
            b.AddMarkupContent(80, "<thead><tr><th>Bill</th><th>Due</th><th></th><th class=\"tr-num\">Amount</th><th>Up to</th><th class=\"tr-num\">Days</th><th class=\"tr-num\">Interest</th></tr></thead>\n                        ");
            b.OpenElement(81, "tbody");
            foreach (var line in customer)
            {
                b.OpenElement(82, "tr");
                b.OpenElement(83, "td");
                b.AddContent(84, line.DocumentNo);
                b.CloseElement();
                b.OpenElement(85, "td");
                b.AddContent(86, TradeFormat.Date(line.DueDate));
                b.CloseElement();
                b.OpenElement(87, "td");
                b.AddContent(88, line.Kind);
                b.CloseElement();
                b.OpenElement(89, "td");
                b.AddAttribute(90, "class", "tr-num");
                b.AddContent(91, TradeFormat.Money(line.Amount));
                b.CloseElement();
                b.OpenElement(92, "td");
                b.AddContent(93, TradeFormat.Date(line.UpTo));
                b.CloseElement();
                b.OpenElement(94, "td");
                b.AddAttribute(95, "class", "tr-num");
                b.AddContent(96, line.Days);
                b.CloseElement();
                b.OpenElement(97, "td");
                b.AddAttribute(98, "class", "tr-num");
                b.AddContent(99, TradeFormat.Money(line.Interest));
                b.CloseElement();
                b.CloseElement();
            }
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }
    }

    async Task LoadAsync()
    {
        // FormattableString.Invariant keeps the dates in yyyy-MM-dd whatever the current culture
        // is.
        string url = FormattableString.Invariant($"api/Credit/interest?from={this.from:yyyy-MM-dd}&to={this.to:yyyy-MM-dd}");
        if (this.customerId is int c)
        {
            url += $"&customerId={c}";
        }
        if (this.rate is decimal d)
        {
            // Formatted with the invariant culture so a decimal like 18.5 goes out with a point,
            // not a comma.
            url += "&rate=" + d.ToString(CultureInfo.InvariantCulture);
        }
        // The call goes through the base screen's Run, and report takes whatever Run returns.
        this.report = await this.Run(() => this.Api.GetAsync<InterestReportDto>(url));
    }
}
