/*
 * Draws the point-of-sale screen as a Blazor render tree. A main view is chosen by _view: a
 * loading placeholder, opening a counter, closing a shift, the Z report, or the billing page. An
 * optional dialog may then be drawn over it, chosen by _ov. Rendering only reads state: the cart,
 * the session, the totals from Est, search results and the text fields behind each dialog. Inputs
 * hand their text back to fields or handlers. Buttons call Press or PressCtrl with a key name, or
 * a named handler, so every change of state happens in those methods and shows up on the next
 * render.
 */
using System.Net.Http.Json;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.Pos;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Layout;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using GalvoTro.Accounting.Trade.UI;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Pos;

public partial class PosScreen : ComponentBase, IAsyncDisposable
{
    /// <summary>
    /// Builds the whole screen on every render. An if/else chain on _view emits at most one main
    /// view, then a separate block may add one dialog on top. Each integer passed to the builder is
    /// a sequence number that Blazor's diff uses to pair frames between renders. These numbers are
    /// kept fixed and unique within the method, because renumbering or reusing them makes the diff
    /// replace elements instead of updating them in place.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        #nullable disable
        // The PageTitle component sets the browser tab title to POS whichever view is active,
        // since it sits outside the view chain.
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "POS");
        }
        ));
        __builder.CloseComponent();
        // Loading shows only a placeholder card, with no inputs or buttons.
        if (_view == View.Loading)
        {
            __builder.AddMarkupContent(3, "<div class=\"pos-center\"><div class=\"pos-card\"><h1>Opening POS…</h1></div></div>");
        }
        else if (_view == View.OpenSession)
        {
            // The opening view offers a counter picker, a starting-cash box and three actions. It
            // is guarded only by _view being OpenSession, so _counters must already be non-null
            // when this branch renders.
            __builder.OpenElement(4, "div");
            __builder.AddAttribute(5, "class", "pos-center");
            __builder.OpenElement(6, "div");
            __builder.AddAttribute(7, "class", "pos-card wide");
            __builder.AddMarkupContent(8, "<h1>Open counter</h1>\r\n            ");
            __builder.OpenElement(9, "div");
            __builder.AddAttribute(10, "class", "pos-sub");
            // Shows the company name and the signed-in user's full name. When Session is null, the
            // null-conditional yields null, AddContent writes nothing and only the separator dot
            // remains.
            __builder.AddContent(11, Auth.CompanyName);
            __builder.AddMarkupContent(12, " · ");
            __builder.AddContent(13, Auth.Session?.FullName);
            __builder.CloseElement();
            // An error from an earlier attempt stays on screen until _viewError is set back to
            // null. Rendering only reads it and never clears it.
            if (_viewError != null)
            {
                __builder.OpenElement(14, "div");
                __builder.AddAttribute(15, "class", "pos-error");
                __builder.AddContent(16, _viewError);
                __builder.CloseElement();
            }

            __builder.AddMarkupContent(17, "<div class=\"pos-label\">Counter <span class=\"pos-hint\">Up / Down</span></div>\r\n            ");
            __builder.OpenElement(18, "div");
            __builder.AddAttribute(19, "class", "pos-list");
            // Loops by index rather than by foreach, because the highlight compares each row's
            // position with _counterIdx, not the counter object.
            for (var __i = 0; __i < _counters.Count; __i++)
            {
                // Copies the loop index into a fresh local before the click lambda captures it. A
                // for-loop variable is one variable for the whole loop, so capturing __i directly
                // would give every row's handler its final value, _counters.Count, which points
                // past the last row.
                var idx = __i;
                var c = _counters[__i];
                __builder.OpenElement(20, "div");
                // Builds the row class from two independent flags: the selected row gets on, and a
                // counter with an open session gets dim. A selected counter that is in use gets
                // 'pos-row on dim'. An unselected free one gets only 'pos-row' with blank slots. A
                // dimmed row keeps its click handler.
                __builder.AddAttribute(21, "class", "pos-row " + (idx == _counterIdx ? "on" : "") + " " + (c.HasOpenSession ? "dim" : ""));
                // A click only moves the highlight to this row; opening the counter still needs
                // the Enter button. The re-render that follows the callback moves the on class.
                __builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                {
                    _counterIdx = idx;
                }));
                __builder.OpenElement(23, "b");
                __builder.AddContent(24, c.CounterCode);
                __builder.CloseElement();
                __builder.OpenElement(25, "span");
                __builder.AddContent(26, c.CounterName);
                __builder.CloseElement();
                __builder.AddMarkupContent(27, "\r\n                        ");
                __builder.OpenElement(28, "span");
                __builder.AddAttribute(29, "class", "pos-tag");
                // The tag text follows HasOpenSession alone, so it always agrees with the dim
                // class set on the same row.
                __builder.AddContent(30, c.HasOpenSession ? "in use" : "free");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(31, "\r\n            ");
            __builder.AddMarkupContent(32, "<div class=\"pos-label\">Opening cash in the drawer</div>\r\n            ");
            // Starting-cash box. inputmode decimal asks mobile keyboards for a numeric pad, and
            // autocomplete off stops the browser offering earlier entries.
            __builder.OpenElement(33, "input");
            __builder.AddAttribute(34, "id", "pos-open");
            __builder.AddAttribute(35, "class", "pos-input big");
            __builder.AddAttribute(36, "inputmode", "decimal");
            __builder.AddAttribute(37, "autocomplete", "off");
            // Binds value to _openCash while the oninput handler writes each keystroke back, so
            // the box and the field stay equal across renders. The text is stored exactly as
            // typed; nothing in this method parses it.
            __builder.AddAttribute(38, "value", _openCash);
            __builder.AddAttribute(39, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                // A null event value becomes an empty string, so _openCash holds a string, never
                // null, once the user has typed.
                _openCash = e.Value?.ToString() ?? string.Empty;
            }
            ));
            __builder.CloseElement();
            __builder.AddMarkupContent(40, "\r\n            ");
            __builder.OpenElement(41, "div");
            __builder.AddAttribute(42, "class", "pos-actions");
            __builder.OpenElement(43, "button");
            __builder.AddAttribute(44, "class", "pos-btn");
            // Each button passes Press the key name shown on its label (Escape, F5 or Enter), so
            // mouse and touch users reach the same step as that key.
            __builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
            __builder.AddMarkupContent(46, "Esc · Back");
            __builder.CloseElement();
            __builder.AddMarkupContent(47, "\r\n                ");
            __builder.OpenElement(48, "button");
            __builder.AddAttribute(49, "class", "pos-btn");
            __builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F5")));
            __builder.AddMarkupContent(51, "F5 · Printer");
            __builder.CloseElement();
            __builder.AddMarkupContent(52, "\r\n                ");
            __builder.OpenElement(53, "button");
            __builder.AddAttribute(54, "class", "pos-btn primary");
            // Blazor leaves out a boolean attribute whose value is false, so the open button is
            // disabled only while _busy is true. The Esc and F5 buttons have no such guard.
            __builder.AddAttribute(55, "disabled", _busy);
            __builder.AddAttribute(56, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
            __builder.AddMarkupContent(57, "Enter · Open counter");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (_view == View.CloseSession && _sum != null)
        {
            // The close-shift view also needs _sum. If _view is CloseSession while _sum is still
            // null, no branch of the chain matches, and only the page title and any allowed dialog
            // render. The local s is used through the rest of the branch.
            var s = _sum;
            __builder.OpenElement(58, "div");
            __builder.AddAttribute(59, "class", "pos-center");
            __builder.OpenElement(60, "div");
            __builder.AddAttribute(61, "class", "pos-card wide");
            __builder.OpenElement(62, "h1");
            __builder.AddMarkupContent(63, "End shift · ");
            __builder.AddContent(64, s.Session.CounterCode);
            __builder.CloseElement();
            __builder.AddMarkupContent(65, "\r\n            ");
            __builder.OpenElement(66, "div");
            __builder.AddAttribute(67, "class", "pos-sub");
            __builder.AddContent(68, "Opened ");
            // The opening time goes through ToLocalTime and then the 'dd MMM HH:mm' pattern. MMM
            // takes the current culture's month abbreviation, so 5 March at 14:07 reads '05 Mar
            // 14:07' under an English culture.
            __builder.AddContent(69, s.Session.OpenedOn.ToLocalTime().ToString("dd MMM HH:mm"));
            __builder.AddMarkupContent(70, " · ");
            __builder.AddContent(71, s.BillCount);
            __builder.AddContent(72, " bills");
            __builder.CloseElement();
            if (_viewError != null)
            {
                __builder.OpenElement(73, "div");
                __builder.AddAttribute(74, "class", "pos-error");
                __builder.AddContent(75, _viewError);
                __builder.CloseElement();
            }

            // Shift summary table. Its rows for sales, each payment mode, collected dues, cash
            // movements and opening cash lead down to the expected-cash row in bold.
            __builder.OpenElement(76, "table");
            __builder.AddAttribute(77, "class", "pos-table");
            __builder.OpenElement(78, "tr");
            __builder.AddMarkupContent(79, "<td>Net sales</td>");
            __builder.OpenElement(80, "td");
            __builder.AddAttribute(81, "class", "r");
            __builder.AddContent(82, M(s.NetSales));
            __builder.CloseElement();
            __builder.CloseElement();
            // One row per entry in s.ByMode, in the order the summary holds them. Each row shows
            // its bill count in brackets, for example 'UPI (12)', with the amount on the right.
            foreach (var m in s.ByMode)
            {
                __builder.OpenElement(83, "tr");
                __builder.OpenElement(84, "td");
                __builder.AddContent(85, m.Mode);
                __builder.AddContent(86, " (");
                __builder.AddContent(87, m.Count);
                __builder.AddContent(88, ")");
                __builder.CloseElement();
                __builder.OpenElement(89, "td");
                __builder.AddAttribute(90, "class", "r");
                __builder.AddContent(91, M(m.Amount));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The dues row appears only when the two due amounts add up to more than zero. The
            // label names the cash part and the right cell shows the sum: DueCash 200 with
            // DueOther 300 puts 200 in the label and 500 in the amount column.
            if (s.DueCash + s.DueOther > 0)
            {
                __builder.OpenElement(92, "tr");
                __builder.OpenElement(93, "td");
                __builder.AddContent(94, "Old dues received (cash ");
                __builder.AddContent(95, M(s.DueCash));
                __builder.AddContent(96, ")");
                __builder.CloseElement();
                __builder.OpenElement(97, "td");
                __builder.AddAttribute(98, "class", "r");
                __builder.AddContent(99, M(s.DueCash + s.DueOther));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The cash-in row is left out when CashIn is zero or below, so a shift with no cash
            // added shows no such row.
            if (s.CashIn > 0)
            {
                __builder.OpenElement(100, "tr");
                __builder.AddMarkupContent(101, "<td>Cash in</td>");
                __builder.OpenElement(102, "td");
                __builder.AddAttribute(103, "class", "r");
                __builder.AddContent(104, M(s.CashIn));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The cash-out row is also left out at zero. Because the guard only lets positive
            // amounts through, the literal minus sign written before the amount gives it its
            // direction.
            if (s.CashOut > 0)
            {
                __builder.OpenElement(105, "tr");
                __builder.AddMarkupContent(106, "<td>Cash out</td>");
                __builder.OpenElement(107, "td");
                __builder.AddAttribute(108, "class", "r");
                __builder.AddContent(109, "-");
                __builder.AddContent(110, M(s.CashOut));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // Opening cash has no zero check, unlike the cash-in and cash-out rows, so it appears
            // on every close summary.
            __builder.OpenElement(111, "tr");
            __builder.AddMarkupContent(112, "<td>Opening cash</td>");
            __builder.OpenElement(113, "td");
            __builder.AddAttribute(114, "class", "r");
            __builder.AddContent(115, M(s.OpeningCash));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(116, "\r\n                ");
            // This bold row is the figure the counted cash is compared against further down.
            __builder.OpenElement(117, "tr");
            __builder.AddAttribute(118, "class", "strong");
            __builder.AddMarkupContent(119, "<td>Cash that should be in the drawer</td>");
            __builder.OpenElement(120, "td");
            __builder.AddAttribute(121, "class", "r");
            __builder.AddContent(122, M(s.ExpectedCash));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(123, "\r\n            ");
            __builder.AddMarkupContent(124, "<div class=\"pos-label\">Cash counted in the drawer</div>\r\n            ");
            // Counted-cash box. Unlike the opening-cash box it binds no value attribute, so
            // re-renders never overwrite what the cashier types; the handler only copies the text
            // into _counted.
            __builder.OpenElement(125, "input");
            __builder.AddAttribute(126, "id", "pos-count");
            __builder.AddAttribute(127, "class", "pos-input big");
            __builder.AddAttribute(128, "inputmode", "decimal");
            __builder.AddAttribute(129, "autocomplete", "off");
            __builder.AddAttribute(130, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                _counted = e.Value?.ToString() ?? string.Empty;
            }
            ));
            __builder.CloseElement();
            {
                // Reads CountedValue once into a local. The difference line is drawn only when
                // that value exists, so it disappears whenever CountedValue is null.
                var counted = CountedValue;
                if (counted.HasValue)
                {
                    // The difference is counted minus expected. Counted 1450 against expected 1500
                    // gives -50, shown as 'Short by' 50 with class bad. Counted 1520 gives +20,
                    // shown as 'Excess' 20. Exactly 1500 gives 0, 'Cash matches' and class ok.
                    var diff = counted.GetValueOrDefault() - s.ExpectedCash;
                    __builder.OpenElement(131, "div");
                    __builder.AddAttribute(132, "class", "pos-diff " + (diff == 0 ? "ok" : "bad"));
                    // Negating diff in the short branch makes the shortfall positive before it is
                    // formatted, so neither message carries a minus sign.
                    __builder.AddContent(133, diff == 0 ? "Cash matches" : diff < 0 ? "Short by " + M(-diff) : "Excess " + M(diff));
                    __builder.CloseElement();
                }
            }

            __builder.OpenElement(134, "div");
            __builder.AddAttribute(135, "class", "pos-actions");
            __builder.OpenElement(136, "button");
            __builder.AddAttribute(137, "class", "pos-btn");
            __builder.AddAttribute(138, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
            __builder.AddMarkupContent(139, "Esc · Back to billing");
            __builder.CloseElement();
            __builder.AddMarkupContent(140, "\r\n                ");
            __builder.OpenElement(141, "button");
            __builder.AddAttribute(142, "class", "pos-btn");
            // The close view's F9 is labelled X report and the Z report view's F9 is labelled Z
            // report. Only the key name reaches Press, so which report follows depends on the view
            // at that moment.
            __builder.AddAttribute(143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
            __builder.AddMarkupContent(144, "F9 · Print X report");
            __builder.CloseElement();
            __builder.AddMarkupContent(145, "\r\n                ");
            __builder.OpenElement(146, "button");
            __builder.AddAttribute(147, "class", "pos-btn primary");
            __builder.AddAttribute(148, "disabled", _busy);
            __builder.AddAttribute(149, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
            __builder.AddMarkupContent(150, "Enter · Close shift");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (_view == View.ZReport && _z != null)
        {
            // The Z report view renders only when _z is non-null as well as _view being ZReport;
            // otherwise nothing in the chain matches. The header lists counter, cashier and the
            // open–close span.
            var z = _z;
            __builder.OpenElement(151, "div");
            __builder.AddAttribute(152, "class", "pos-center");
            __builder.OpenElement(153, "div");
            __builder.AddAttribute(154, "class", "pos-card wide");
            __builder.AddMarkupContent(155, "<h1>Shift closed · Z report</h1>\r\n            ");
            __builder.OpenElement(156, "div");
            __builder.AddAttribute(157, "class", "pos-sub");
            __builder.AddContent(158, "Counter ");
            __builder.AddContent(159, z.Session.CounterCode);
            __builder.AddMarkupContent(160, " · ");
            __builder.AddContent(161, z.Session.CashierName);
            __builder.AddMarkupContent(162, " · ");
            __builder.AddContent(163, z.Session.OpenedOn.ToLocalTime().ToString("dd MMM HH:mm"));
            __builder.AddMarkupContent(164, " – ");
            // ClosedOn is nullable; when it is null the null-conditional yields null and only the
            // dash follows the opening time.
            __builder.AddContent(165, z.Session.ClosedOn?.ToLocalTime().ToString("HH:mm"));
            __builder.CloseElement();
            __builder.AddMarkupContent(166, "\r\n            ");
            __builder.OpenElement(167, "table");
            __builder.AddAttribute(168, "class", "pos-table");
            __builder.OpenElement(169, "tr");
            __builder.AddMarkupContent(170, "<td>Bills</td>");
            __builder.OpenElement(171, "td");
            __builder.AddAttribute(172, "class", "r");
            __builder.AddContent(173, z.BillCount);
            // The bill range is added only when FirstBillNo is set. 42 bills numbered 1001 to 1042
            // read '42  (1001 – 1042)'. LastBillNo is printed as it is, without its own check.
            __builder.AddContent(174, z.FirstBillNo == null ? "" : $"  ({z.FirstBillNo} – {z.LastBillNo})");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(175, "\r\n                ");
            __builder.OpenElement(176, "tr");
            __builder.AddMarkupContent(177, "<td>Voids</td>");
            __builder.OpenElement(178, "td");
            __builder.AddAttribute(179, "class", "r");
            __builder.AddContent(180, z.VoidCount);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(181, "\r\n                ");
            __builder.OpenElement(182, "tr");
            __builder.AddMarkupContent(183, "<td>Gross sales</td>");
            __builder.OpenElement(184, "td");
            __builder.AddAttribute(185, "class", "r");
            __builder.AddContent(186, M(z.GrossSales));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(187, "\r\n                ");
            __builder.OpenElement(188, "tr");
            __builder.AddMarkupContent(189, "<td>Discount</td>");
            __builder.OpenElement(190, "td");
            __builder.AddAttribute(191, "class", "r");
            // Discount is written with a leading minus; tax and net sales that follow have no sign
            // added.
            __builder.AddContent(192, "-");
            __builder.AddContent(193, M(z.DiscountTotal));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(194, "\r\n                ");
            __builder.OpenElement(195, "tr");
            __builder.AddMarkupContent(196, "<td>Tax</td>");
            __builder.OpenElement(197, "td");
            __builder.AddAttribute(198, "class", "r");
            __builder.AddContent(199, M(z.TaxTotal));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(200, "\r\n                ");
            __builder.OpenElement(201, "tr");
            __builder.AddAttribute(202, "class", "strong");
            __builder.AddMarkupContent(203, "<td>Net sales</td>");
            __builder.OpenElement(204, "td");
            __builder.AddAttribute(205, "class", "r");
            __builder.AddContent(206, M(z.NetSales));
            __builder.CloseElement();
            __builder.CloseElement();
            // The same per-mode breakdown as on the close view, taken here from z.ByMode.
            foreach (var m in z.ByMode)
            {
                __builder.OpenElement(207, "tr");
                __builder.OpenElement(208, "td");
                __builder.AddContent(209, m.Mode);
                __builder.AddContent(210, " (");
                __builder.AddContent(211, m.Count);
                __builder.AddContent(212, ")");
                __builder.CloseElement();
                __builder.OpenElement(213, "td");
                __builder.AddAttribute(214, "class", "r");
                __builder.AddContent(215, M(m.Amount));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // The dues row follows the same rule as on the close view: it is hidden when DueCash
            // plus DueOther is not above zero.
            if (z.DueCash + z.DueOther > 0)
            {
                __builder.OpenElement(216, "tr");
                __builder.OpenElement(217, "td");
                __builder.AddContent(218, "Old dues received (cash ");
                __builder.AddContent(219, M(z.DueCash));
                __builder.AddContent(220, ")");
                __builder.CloseElement();
                __builder.OpenElement(221, "td");
                __builder.AddAttribute(222, "class", "r");
                __builder.AddContent(223, M(z.DueCash + z.DueOther));
                __builder.CloseElement();
                __builder.CloseElement();
            }

            // Lists single cash entries but skips those typed Due, which appear only in the
            // combined row above. Only CashIn reads 'In' with no sign; every other type reads
            // 'Out' with a minus, so a new entry type would show as an outflow unless it is
            // filtered here.
            foreach (var e in z.Entries.Where(x => x.EntryType != "Due"))
            {
                __builder.OpenElement(224, "tr");
                __builder.OpenElement(225, "td");
                __builder.AddContent(226, e.EntryType == "CashIn" ? "In" : "Out");
                __builder.AddContent(227, ": ");
                __builder.AddContent(228, e.Description);
                __builder.CloseElement();
                __builder.OpenElement(229, "td");
                __builder.AddAttribute(230, "class", "r");
                __builder.AddContent(231, e.EntryType == "CashIn" ? "" : "-");
                __builder.AddContent(232, M(e.Amount));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.OpenElement(233, "tr");
            __builder.AddMarkupContent(234, "<td>Expected cash</td>");
            __builder.OpenElement(235, "td");
            __builder.AddAttribute(236, "class", "r");
            __builder.AddContent(237, M(z.ExpectedCash));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(238, "\r\n                ");
            __builder.OpenElement(239, "tr");
            __builder.AddMarkupContent(240, "<td>Counted cash</td>");
            __builder.OpenElement(241, "td");
            __builder.AddAttribute(242, "class", "r");
            // A null CountedCash prints as zero through GetValueOrDefault.
            __builder.AddContent(243, M(z.Session.CountedCash.GetValueOrDefault()));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(244, "\r\n                ");
            __builder.OpenElement(245, "tr");
            __builder.AddAttribute(246, "class", "strong");
            __builder.AddMarkupContent(247, "<td>Difference</td>");
            __builder.OpenElement(248, "td");
            // The class is ok only when the difference is exactly zero. A null difference also
            // becomes zero and shows ok; any other amount, over or short, shows bad.
            __builder.AddAttribute(249, "class", "r " + (z.Session.CashDifference.GetValueOrDefault() == 0 ? "ok" : "bad"));
            __builder.AddContent(250, M(z.Session.CashDifference.GetValueOrDefault()));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            // The note line shows only while _zNote is non-null; this method reads it but never
            // sets it.
            if (_zNote != null)
            {
                __builder.OpenElement(251, "div");
                __builder.AddAttribute(252, "class", "pos-note");
                __builder.AddContent(253, _zNote);
                __builder.CloseElement();
            }
            __builder.OpenElement(254, "div");
            __builder.AddAttribute(255, "class", "pos-actions");
            __builder.OpenElement(256, "button");
            __builder.AddAttribute(257, "class", "pos-btn");
            __builder.AddAttribute(258, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
            __builder.AddMarkupContent(259, "Esc · Home");
            __builder.CloseElement();
            __builder.AddMarkupContent(260, "\r\n                ");
            __builder.OpenElement(261, "button");
            __builder.AddAttribute(262, "class", "pos-btn");
            __builder.AddAttribute(263, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
            __builder.AddMarkupContent(264, "F9 · Print Z report");
            __builder.CloseElement();
            __builder.AddMarkupContent(265, "\r\n                ");
            __builder.OpenElement(266, "button");
            __builder.AddAttribute(267, "class", "pos-btn primary");
            // On this view Enter is labelled New shift and Esc is labelled Home. Both still reach
            // Press only as key names.
            __builder.AddAttribute(268, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
            __builder.AddMarkupContent(269, "Enter · New shift");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else if (_view == View.Billing)
        {
            // Billing view. Est is read once into est, so every total in this branch comes from
            // one snapshot even if Est recomputes its value on each access.
            var est = Est;
            __builder.OpenElement(270, "div");
            __builder.AddAttribute(271, "class", "pos");
            __builder.OpenElement(272, "header");
            __builder.AddAttribute(273, "class", "pos-top");
            __builder.OpenElement(274, "div");
            __builder.AddAttribute(275, "class", "pos-brand");
            __builder.AddContent(276, Auth.CompanyName);
            __builder.CloseElement();
            __builder.AddMarkupContent(277, "\r\n            ");
            __builder.OpenElement(278, "div");
            __builder.AddAttribute(279, "class", "pos-meta");
            __builder.AddContent(280, "Counter ");
            __builder.OpenElement(281, "b");
            // _session is used through null-conditionals across billing, so a missing session
            // leaves counter code and cashier blank instead of throwing.
            __builder.AddContent(282, _session?.CounterCode);
            __builder.CloseElement();
            __builder.AddMarkupContent(283, " · ");
            __builder.AddContent(284, _session?.CashierName);
            __builder.CloseElement();
            __builder.AddMarkupContent(285, "\r\n            ");
            __builder.OpenElement(286, "button");
            __builder.AddAttribute(287, "class", "pos-chip");
            __builder.AddAttribute(288, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F4")));
            __builder.AddMarkupContent(289, "F4 · ");
            // The customer chip shows CustomerLabel and passes F4 to Press, the same key as the
            // Customer button on the touch bar.
            __builder.AddContent(290, CustomerLabel);
            __builder.CloseElement();
            __builder.AddMarkupContent(291, "\r\n            ");
            __builder.OpenElement(292, "div");
            __builder.AddAttribute(293, "class", "pos-meta right");
            // The queue badge appears when the app is offline or bills are still waiting. Back
            // online with 3 waiting, it reads 'online · 3 bill(s) waiting'. When both conditions
            // clear it disappears. Clicking it sends F7, the recent-bills key.
            if (_offline || Queue.WaitingCount > 0)
            {
                __builder.OpenElement(294, "button");
                __builder.AddAttribute(295, "class", "pos-offline");
                __builder.AddAttribute(296, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F7")));
                __builder.AddContent(297, _offline ? "OFFLINE" : "online");
                __builder.AddMarkupContent(298, " · ");
                __builder.AddContent(299, Queue.WaitingCount);
                __builder.AddContent(300, " bill(s) waiting");
                __builder.CloseElement();
            }
            // While Catalog.Refreshing is true, an updating message replaces the item count.
            if (Catalog.Refreshing)
            {
                __builder.AddMarkupContent(301, "<span>Updating items…</span>");
            }
            else
            {
                __builder.OpenElement(302, "span");
                __builder.AddContent(303, Catalog.Count);
                __builder.AddContent(304, " items");
                __builder.CloseElement();
            }
            __builder.AddMarkupContent(305, "                · ");
            // The clock text is taken from DateTime.Now at render time, so it only moves forward
            // when something else causes a render.
            __builder.AddContent(306, DateTime.Now.ToString("dd MMM HH:mm"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(307, "\r\n\r\n        ");
            __builder.OpenElement(308, "div");
            __builder.AddAttribute(309, "class", "pos-main");
            __builder.OpenElement(310, "section");
            // The tiles panel gets the open class while _showTiles is true; the Items button on
            // the touch bar flips that flag.
            __builder.AddAttribute(311, "class", "pos-tiles " + (_showTiles ? "open" : ""));
            __builder.OpenElement(312, "div");
            __builder.AddAttribute(313, "class", "pos-cats");
            __builder.OpenElement(314, "button");
            // The first category button stands for Popular. It is marked on while _categoryId is
            // null, and clicking it passes null to PickCategory.
            __builder.AddAttribute(315, "class", "pos-cat " + (!_categoryId.HasValue ? "on" : ""));
            __builder.AddAttribute(316, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickCategory(null)));
            __builder.AddContent(317, "Popular");
            __builder.CloseElement();
            foreach (var c in _tiles.Categories)
            {
                // Copies the id into a local so each category button's lambda passes its own id to
                // PickCategory.
                var cid = c.Id;
                __builder.OpenElement(318, "button");
                __builder.AddAttribute(319, "class", "pos-cat " + (_categoryId == cid ? "on" : ""));
                __builder.AddAttribute(320, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickCategory(cid)));
                __builder.AddContent(321, c.Name);
                __builder.CloseElement();
            }

            __builder.CloseElement();
            // The empty message depends on whether the catalog is refreshing. The grid element
            // below is still emitted, only with no tiles in it.
            if (_tileItems.Count == 0)
            {
                __builder.OpenElement(322, "div");
                __builder.AddAttribute(323, "class", "pos-empty");
                __builder.AddContent(324, Catalog.Refreshing ? "Loading items…" : "No items here yet");
                __builder.CloseElement();
            }
            __builder.OpenElement(325, "div");
            __builder.AddAttribute(326, "class", "pos-grid");
            foreach (var p in _tileItems)
            {
                // tile is the product each tile's click and pin handlers capture, so ClickProduct
                // and TogglePinAsync receive the product drawn on that tile.
                var tile = p;
                // Pinned state is looked up per tile in FavouriteIds and drives the star, tooltip
                // and aria label together, so the three never disagree.
                var pinned = _tiles.FavouriteIds.Contains(p.Id);
                __builder.OpenElement(327, "div");
                // A tile whose Rate is null, zero or negative gets the off class, but its add
                // button keeps the ClickProduct handler; the class changes only how it looks.
                __builder.AddAttribute(328, "class", "pos-tile " + (p.Rate is null or <= 0 ? "off" : ""));
                __builder.OpenElement(329, "button");
                __builder.AddAttribute(330, "class", "pos-tile-add");
                __builder.AddAttribute(331, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ClickProduct(tile)));
                __builder.OpenElement(332, "span");
                __builder.AddAttribute(333, "class", "n");
                __builder.AddContent(334, p.Name);
                __builder.CloseElement();
                __builder.OpenElement(335, "span");
                __builder.AddAttribute(336, "class", "p");
                // A null rate shows 'no price', while a rate of zero is still passed to M and
                // shown as a figure, so 'no price' means missing rather than zero.
                __builder.AddContent(337, p.Rate is not null ? M(p.Rate.Value) : "no price");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(338, "\r\n                            ");
                __builder.OpenElement(339, "button");
                __builder.AddAttribute(340, "class", "pos-pin " + (pinned ? "on" : ""));
                __builder.AddAttribute(341, "title", pinned ? "Unpin" : "Pin to the top");
                __builder.AddAttribute(342, "aria-label", pinned ? "Unpin " + p.Name : "Pin " + p.Name);
                // TogglePinAsync receives the tile's id; the star is ★ when pinned and ☆ when not.
                __builder.AddAttribute(343, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => TogglePinAsync(tile.Id)));
                __builder.AddContent(344, pinned ? "★" : "☆");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(345, "\r\n            ");
            __builder.OpenElement(346, "section");
            __builder.AddAttribute(347, "class", "pos-left");
            __builder.OpenElement(348, "div");
            __builder.AddAttribute(349, "class", "pos-scanwrap");
            __builder.OpenElement(350, "input");
            __builder.AddAttribute(351, "id", "pos-scan");
            __builder.AddAttribute(352, "class", "pos-scan");
            __builder.AddAttribute(353, "autocomplete", "off");
            __builder.AddAttribute(354, "spellcheck", "false");
            // Each keystroke in the scan box goes to OnScanInput. With no value attribute bound,
            // re-renders leave the typed text in the box alone.
            __builder.AddAttribute(355, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnScanInput));
            // The placeholder lists the inline syntax the box accepts: a count followed by * for
            // quantity, =n for the selected line and @n for a rate.
            __builder.AddAttribute(356, "placeholder", "Scan barcode or type item name   ·   Enter adds   ·   3* = quantity   ·   =5 quantity   ·   @95 rate");
            __builder.CloseElement();
            // The quantity chip shows while _pendingQty holds a value, using up to three decimals
            // and no trailing zeros: 3 reads '× 3', 2.5 reads '× 2.5' and 0.125 reads '× 0.125'.
            if (_pendingQty is decimal pq)
            {
                __builder.OpenElement(357, "span");
                __builder.AddAttribute(358, "class", "pos-qtychip");
                __builder.AddMarkupContent(359, "× ");
                __builder.AddContent(360, pq.ToString("0.###"));
                __builder.CloseElement();
            }
            // The suggestion list is drawn only while _sugg has entries, and the entry at _suggIdx
            // gets the on class.
            if (_sugg.Count > 0)
            {
                __builder.OpenElement(361, "div");
                __builder.AddAttribute(362, "class", "pos-sugg");
                for (var __i = 0; __i < _sugg.Count; __i++)
                {
                    var p = _sugg[__i];
                    // Copies both the product and the index into locals, so each row's click
                    // handler keeps its own product.
                    var i = __i;
                    __builder.OpenElement(363, "div");
                    __builder.AddAttribute(364, "class", "pos-sg " + (i == _suggIdx ? "on" : ""));
                    __builder.AddAttribute(365, "role", "button");
                    __builder.AddAttribute(366, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ClickProduct(p)));
                    __builder.OpenElement(367, "span");
                    __builder.AddAttribute(368, "class", "n");
                    __builder.AddContent(369, p.Name);
                    // 'no stock' is added only for stock-tracked products at zero or below.
                    // Untracked products never show it, whatever StockQty holds.
                    __builder.AddContent(370, p.StockTracked && p.StockQty <= 0 ? " · no stock" : "");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(371, "\r\n                                    ");
                    __builder.OpenElement(372, "span");
                    __builder.AddAttribute(373, "class", "c");
                    // The barcode is preferred; the product code is shown when Barcode is null.
                    __builder.AddContent(374, p.Barcode ?? p.Code);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(375, "\r\n                                    ");
                    __builder.OpenElement(376, "span");
                    __builder.AddAttribute(377, "class", "r");
                    __builder.AddContent(378, p.Rate is not null ? M(p.Rate.Value) : "no price");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(379, "\r\n\r\n                ");
            __builder.OpenElement(380, "div");
            __builder.AddAttribute(381, "class", "pos-cart");
            __builder.AddMarkupContent(382, "<div class=\"pos-cart-head\"><span class=\"n\">Item</span><span class=\"q\">Qty</span><span class=\"r\">Rate</span><span class=\"d\">Disc</span><span class=\"a\">Amount</span><span></span></div>");
            // Empty-cart hint. The line loop below is not inside this if, so it runs whatever
            // IsEmpty says and draws any lines that Lines holds.
            if (_cart.IsEmpty)
            {
                __builder.AddMarkupContent(383, "<div class=\"pos-empty\">Scan the first item to start the bill</div>");
            }
            for (var __i = 0; __i < _cart.Lines.Count; __i++)
            {
                var l = _cart.Lines[__i];
                // idx copies __i for the closures. l is the cart line object itself, which Step
                // and RemoveLine receive directly rather than an index.
                var idx = __i;
                __builder.OpenElement(384, "div");
                // Each cart row carries an id built from its zero-based position, such as
                // pos-line-0 for the first line. Ids shift down by one when a line above is
                // removed.
                __builder.AddAttribute(385, "id", "pos-line-" + __i);
                // A click on the row only makes it the selected line. The buttons inside stop
                // propagation, so using them does not also change _sel.
                __builder.AddAttribute(386, "class", "pos-line " + (idx == _sel ? "on" : ""));
                __builder.AddAttribute(387, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                    _sel = idx;
                }));
                __builder.OpenElement(388, "span");
                __builder.AddAttribute(389, "class", "n");
                // Displayed numbers start at 1, so the line at index 0 reads '1. '.
                __builder.AddContent(390, __i + 1);
                __builder.AddContent(391, ". ");
                __builder.AddContent(392, l.Name);
                __builder.OpenElement(393, "small");
                // ShortOfStock is called twice for each line, once for the class and once for the
                // message, so both follow the same test.
                __builder.AddAttribute(394, "class", ShortOfStock(l) ? "short" : "");
                __builder.AddContent(395, l.Code);
                // A pack-size note appears when the line has an Option whose Factor is not 1: 12
                // adds ' · 12 units each' and 0.5 adds ' · 0.5 units each'. A line with no Option
                // gets nothing.
                __builder.AddContent(396, l.Option is { Factor: not 1 } ? $" · {l.Option.Factor:0.###} units each" : "");
                // MRP shows only when it is set and above zero; the pattern 'is > 0' is false for
                // null, so a null MRP never reaches the dereference.
                __builder.AddContent(397, l.Product.Mrp is > 0 ? " · MRP " + M(l.Product.Mrp!.Value) : "");
                // The shortage warning prints the product's StockQty with up to three decimals,
                // for example ' · only 2.5 in stock'.
                __builder.AddContent(398, ShortOfStock(l) ? $" · only {l.Product.StockQty:0.###} in stock" : "");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(399, "\r\n                            ");
                __builder.OpenElement(400, "span");
                __builder.AddAttribute(401, "class", "q qty");
                __builder.OpenElement(402, "button");
                __builder.AddAttribute(403, "class", "pos-step");
                __builder.AddAttribute(404, "aria-label", "Less");
                __builder.AddAttribute(405, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Step(l, -1)));
                // Stops this click from bubbling to the row's onclick, so pressing minus changes
                // the quantity without also moving the selection. The plus, quantity, rate and
                // remove buttons do the same.
                __builder.AddEventStopPropagationAttribute(406, "onclick", true);
                __builder.AddContent(407, "−");
                __builder.CloseElement();
                __builder.AddMarkupContent(408, "\r\n                                ");
                __builder.OpenElement(409, "button");
                __builder.AddAttribute(410, "class", "pos-val");
                __builder.AddAttribute(411, "title", "Type the quantity");
                // Clicking the quantity calls OpenValue with false for a quantity; the rate button
                // below passes true.
                __builder.AddAttribute(412, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenValue(idx, false)));
                __builder.AddEventStopPropagationAttribute(413, "onclick", true);
                __builder.AddContent(414, l.Qty.ToString("0.###"));
                __builder.CloseElement();
                __builder.AddMarkupContent(415, "\r\n                                ");
                __builder.OpenElement(416, "button");
                __builder.AddAttribute(417, "class", "pos-step");
                __builder.AddAttribute(418, "aria-label", "More");
                __builder.AddAttribute(419, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Step(l, 1)));
                __builder.AddEventStopPropagationAttribute(420, "onclick", true);
                __builder.AddContent(421, "+");
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(422, "\r\n                            ");
                __builder.OpenElement(423, "span");
                __builder.AddAttribute(424, "class", "r");
                // The rate becomes a clickable button only when the session allows rate changes
                // and the line has no Option. Lines sold through an option, or any line while the
                // session is null, show the rate as plain text.
                if ((_session?.CanChangeRate ?? false) && l.Option == null)
                {
                    __builder.OpenElement(425, "button");
                    __builder.AddAttribute(426, "class", "pos-val");
                    __builder.AddAttribute(427, "title", "Change the rate");
                    __builder.AddAttribute(428, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenValue(idx, true)));
                    __builder.AddEventStopPropagationAttribute(429, "onclick", true);
                    __builder.AddContent(430, M(l.Rate));
                    __builder.CloseElement();
                }
                else
                {
                    __builder.AddContent(431, M(l.Rate));
                }
                // When RateOverride is set, the product's own rate appears struck through under
                // the charged rate. A product with no rate shows a struck zero.
                if (l.RateOverride is not null)
                {
                    __builder.OpenElement(432, "small");
                    __builder.OpenElement(433, "s");
                    __builder.AddContent(434, M(l.Product.Rate ?? 0));
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                __builder.CloseElement();
                __builder.AddMarkupContent(435, "\r\n                            ");
                __builder.OpenElement(436, "span");
                __builder.AddAttribute(437, "class", "d");
                // The line discount is shown with a minus only when above zero; otherwise the cell
                // stays empty.
                __builder.AddContent(438, l.Discount > 0 ? "-" + M(l.Discount) : "");
                __builder.CloseElement();
                __builder.AddMarkupContent(439, "\r\n                            ");
                __builder.OpenElement(440, "span");
                __builder.AddAttribute(441, "class", "a");
                // The amount column shows l.Net as the line's figure, not quantity times rate
                // worked out here.
                __builder.AddContent(442, M(l.Net));
                __builder.CloseElement();
                __builder.AddMarkupContent(443, "\r\n                            ");
                __builder.OpenElement(444, "button");
                __builder.AddAttribute(445, "class", "pos-step remove");
                __builder.AddAttribute(446, "aria-label", "Remove");
                // Remove passes the line object to RemoveLine rather than its position in the
                // list.
                __builder.AddAttribute(447, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(l)));
                __builder.AddEventStopPropagationAttribute(448, "onclick", true);
                __builder.AddMarkupContent(449, "✕");
                __builder.CloseElement();
                __builder.CloseElement();
            }

            __builder.CloseElement();
            __builder.AddMarkupContent(450, "\r\n\r\n                ");
            __builder.OpenElement(451, "div");
            // The status bar's class gets err while _statusErr is true, whichever text is showing.
            __builder.AddAttribute(452, "class", "pos-statusbar " + (_statusErr ? "err" : ""));
            // Status text falls back in order: _status when set, else the last added product's
            // name, else 'Ready'.
            __builder.AddContent(453, _status ?? (_lastAdded == null ? "Ready" : _lastAdded.Product.Name));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(454, "\r\n\r\n            ");
            __builder.OpenElement(455, "aside");
            __builder.AddAttribute(456, "class", "pos-right");
            // The dues box renders only for a named customer, not walk-in, and only while _dues is
            // non-null. While _dues is null nothing shows for that customer.
            if (_cart.Customer is { IsWalkIn: false } cust)
            {
                if (_dues is { } due)
                {
                    __builder.OpenElement(457, "div");
                    __builder.AddAttribute(458, "class", "pos-due " + (due.Outstanding > 0 ? "has" : ""));
                    __builder.OpenElement(459, "span");
                    // A positive outstanding shows the amount and a Receive button wired to
                    // OpenDue. Zero or a negative balance shows 'Nothing due' with no button.
                    __builder.AddContent(460, due.Outstanding > 0 ? "Due " + M(due.Outstanding) : "Nothing due");
                    __builder.CloseElement();
                    if (due.Outstanding > 0)
                    {
                        __builder.OpenElement(461, "button");
                        __builder.AddAttribute(462, "class", "pos-btn small");
                        __builder.AddAttribute(463, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenDue));
                        __builder.AddContent(464, "Receive");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                }
            }
            __builder.OpenElement(465, "div");
            __builder.AddAttribute(466, "class", "pos-total-label");
            __builder.AddContent(467, "TOTAL ");
            __builder.OpenElement(468, "small");
            __builder.AddContent(469, "(estimate)");
            // The total is always labelled an estimate. For a bill type that does not charge tax,
            // the label also names the document type from PosBillTypes.DocumentType.
            __builder.AddContent(470, PosBillTypes.ChargesTax(_session?.BillType) ? "" : " · " + PosBillTypes.DocumentType(_session?.BillType));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(471, "\r\n                ");
            __builder.OpenElement(472, "div");
            __builder.AddAttribute(473, "class", "pos-total");
            // The large total is est.Grand, the same property the payment dialog shows as the bill
            // total.
            __builder.AddContent(474, M(est.Grand));
            __builder.CloseElement();
            __builder.AddMarkupContent(475, "\r\n                ");
            __builder.OpenElement(476, "div");
            __builder.AddAttribute(477, "class", "pos-items");
            __builder.AddContent(478, est.Items);
            __builder.AddMarkupContent(479, " items · qty ");
            // est.Qty is printed with up to three decimals and est.Items as it is, for example '3
            // items · qty 4.5'.
            __builder.AddContent(480, est.Qty.ToString("0.###"));
            __builder.CloseElement();
            __builder.AddMarkupContent(481, "\r\n                ");
            __builder.OpenElement(482, "table");
            __builder.AddAttribute(483, "class", "pos-sum");
            __builder.OpenElement(484, "tr");
            __builder.AddMarkupContent(485, "<td>Sub total</td>");
            __builder.OpenElement(486, "td");
            __builder.AddContent(487, M(est.SubTotal));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(488, "\r\n                    ");
            __builder.OpenElement(489, "tr");
            __builder.AddMarkupContent(490, "<td>Discount</td>");
            __builder.OpenElement(491, "td");
            __builder.AddContent(492, "-");
            __builder.AddContent(493, M(est.Discount));
            __builder.CloseElement();
            __builder.CloseElement();
            // Taxable and GST rows appear only for tax-charging bill types. Otherwise the table
            // has sub total and discount, plus round off when it is not zero.
            if (PosBillTypes.ChargesTax(_session?.BillType))
            {
                __builder.OpenElement(494, "tr");
                __builder.AddMarkupContent(495, "<td>Taxable</td>");
                __builder.OpenElement(496, "td");
                __builder.AddContent(497, M(est.Taxable));
                __builder.CloseElement();
                __builder.CloseElement();
                __builder.AddMarkupContent(498, "\r\n                        ");
                __builder.OpenElement(499, "tr");
                __builder.AddMarkupContent(500, "<td>GST</td>");
                __builder.OpenElement(501, "td");
                __builder.AddContent(502, M(est.Tax));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            // The round-off row is hidden only when the value is exactly zero; it shows whether
            // the value is positive or negative.
            if (est.RoundOff != 0)
            {
                __builder.OpenElement(503, "tr");
                __builder.AddMarkupContent(504, "<td>Round off</td>");
                __builder.OpenElement(505, "td");
                __builder.AddContent(506, M(est.RoundOff));
                __builder.CloseElement();
                __builder.CloseElement();
            }
            __builder.CloseElement();
            // The last-bill line appears once _lastBill has a value and keeps showing it across
            // later bills until the field changes.
            if (_lastBill is { } last)
            {
                __builder.OpenElement(507, "div");
                __builder.AddAttribute(508, "class", "pos-last");
                __builder.AddContent(509, "Last bill ");
                __builder.OpenElement(510, "b");
                __builder.AddContent(511, last.BillNo);
                __builder.CloseElement();
                __builder.AddMarkupContent(512, " · ");
                __builder.AddContent(513, M(last.GrandTotal));
                __builder.CloseElement();
            }
            __builder.OpenElement(514, "button");
            __builder.AddAttribute(515, "class", "pos-pay");
            // PAY passes F8 to Press. The payment dialog it leads to is drawn by the overlay
            // switch further down.
            __builder.AddAttribute(516, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F8")));
            __builder.AddMarkupContent(517, "F8 · PAY");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(518, "\r\n\r\n        ");
            __builder.OpenElement(519, "div");
            __builder.AddAttribute(520, "class", "pos-touchbar");
            // The New item button exists only when the session allows quick add, while the static
            // legend below lists Ins regardless.
            if (_session?.AllowQuickAdd ?? false)
            {
                __builder.OpenElement(521, "button");
                __builder.AddAttribute(522, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Insert")));
                __builder.AddContent(523, "+ New item");
                __builder.CloseElement();
            }
            __builder.OpenElement(524, "button");
            __builder.AddAttribute(525, "class", "pos-items-toggle");
            // Flips _showTiles directly, without going through Press; the tiles section above
            // reads the flag for its open class.
            __builder.AddAttribute(526, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                _showTiles = !_showTiles;
            }));
            __builder.AddContent(527, "Items");
            __builder.CloseElement();
            __builder.AddMarkupContent(528, "\r\n            ");
            __builder.OpenElement(529, "button");
            __builder.AddAttribute(530, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F2")));
            __builder.AddContent(531, "New bill");
            __builder.CloseElement();
            __builder.AddMarkupContent(532, "\r\n            ");
            __builder.OpenElement(533, "button");
            // Cash in / out calls OpenCashAsync directly; neither the legend nor the help lists a
            // key for it.
            __builder.AddAttribute(534, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OpenCashAsync));
            __builder.AddContent(535, "Cash in / out");
            __builder.CloseElement();
            __builder.AddMarkupContent(536, "\r\n            ");
            __builder.OpenElement(537, "button");
            __builder.AddAttribute(538, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F3")));
            __builder.AddContent(539, "Hold");
            __builder.CloseElement();
            __builder.AddMarkupContent(540, "\r\n            ");
            __builder.OpenElement(541, "button");
            __builder.AddAttribute(542, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F4")));
            __builder.AddContent(543, "Customer");
            __builder.CloseElement();
            __builder.AddMarkupContent(544, "\r\n            ");
            __builder.OpenElement(545, "button");
            __builder.AddAttribute(546, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F6")));
            __builder.AddContent(547, "Discount");
            __builder.CloseElement();
            __builder.AddMarkupContent(548, "\r\n            ");
            __builder.OpenElement(549, "button");
            // Undo goes through PressCtrl with 'z', matching the Ctrl+Z shown in the legend.
            __builder.AddAttribute(550, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PressCtrl("z")));
            __builder.AddContent(551, "Undo");
            __builder.CloseElement();
            __builder.AddMarkupContent(552, "\r\n            ");
            __builder.OpenElement(553, "button");
            __builder.AddAttribute(554, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Delete")));
            __builder.AddContent(555, "Remove");
            __builder.CloseElement();
            __builder.AddMarkupContent(556, "\r\n            ");
            __builder.OpenElement(557, "button");
            __builder.AddAttribute(558, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F7")));
            __builder.AddContent(559, "Recent");
            __builder.CloseElement();
            __builder.AddMarkupContent(560, "\r\n            ");
            __builder.OpenElement(561, "button");
            __builder.AddAttribute(562, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
            __builder.AddContent(563, "Print");
            __builder.CloseElement();
            __builder.AddMarkupContent(564, "\r\n            ");
            __builder.OpenElement(565, "button");
            __builder.AddAttribute(566, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F5")));
            __builder.AddContent(567, "Printer");
            __builder.CloseElement();
            __builder.AddMarkupContent(568, "\r\n            ");
            __builder.OpenElement(569, "button");
            __builder.AddAttribute(570, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F12")));
            __builder.AddContent(571, "End shift");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(572, "\r\n\r\n        ");
            // The legend is static markup and does not change with session permissions, so keys
            // such as Ins appear even when the matching button is hidden.
            __builder.AddMarkupContent(573, "<footer class=\"pos-legend\"><span><kbd>F1</kbd>Help</span><span><kbd>F2</kbd>New</span><span><kbd>F3</kbd>Hold / Resume</span><span><kbd>F4</kbd>Customer</span>\r\n            <span><kbd>F5</kbd>Printer</span><span><kbd>F6</kbd>Discount</span><span><kbd>F7</kbd>Recent</span><span><kbd>F8</kbd>Pay</span>\r\n            <span><kbd>F9</kbd>Print</span><span><kbd>F10</kbd>Complete</span><span><kbd>Del</kbd>Remove</span><span><kbd>Ctrl+Z</kbd>Undo</span>\r\n            <span><kbd>F12</kbd>End shift</span><span><kbd>Ins</kbd>New item</span><span><kbd>Esc</kbd>Back</span></footer>");
            __builder.CloseElement();
        }

        // && binds tighter than ||, so this reads (a dialog is set AND the billing view is active)
        // OR the dialog is Help or Settings. Every dialog can show over billing. Help and Settings
        // also show over the opening, close and Z views. Any other dialog set during those views
        // is not drawn.
        if (_ov != Overlay.None && _view == View.Billing ||
            _ov is Overlay.Help or Overlay.Settings)
        {
            // The scrim wraps whichever dialog the switch draws. A case whose data is missing
            // skips its dialog but leaves the scrim in place, empty.
            __builder.OpenElement(574, "div");
            __builder.AddAttribute(575, "class", "pos-scrim");
            // One case per dialog value. A value with no case here renders the scrim with nothing
            // inside it.
            switch (_ov)
            {
                case Overlay.Payment:
                    // The payment dialog reads Est again for its own snapshot, separate from the
                    // one taken for the billing view.
                    var est = Est;
                    __builder.OpenElement(576, "div");
                    __builder.AddAttribute(577, "class", "pos-dlg pay");
                    __builder.AddMarkupContent(578, "<div class=\"pos-dlg-title\">Payment <span class=\"pos-hint\">C cash · U UPI · D card · R credit · type amount · Enter · F10 complete · Del undo last · Esc back</span></div>\r\n                        ");
                    __builder.OpenElement(579, "div");
                    __builder.AddAttribute(580, "class", "pos-pay-grid");
                    __builder.OpenElement(581, "div");
                    __builder.AddMarkupContent(582, "<div class=\"pos-label\">Bill total</div>\r\n                                ");
                    __builder.OpenElement(583, "div");
                    __builder.AddAttribute(584, "class", "pos-big");
                    __builder.AddContent(585, M(est.Grand));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(586, "\r\n                                ");
                    __builder.OpenElement(587, "div");
                    __builder.AddAttribute(588, "class", "pos-label");
                    // A three-way label. If Due is above zero it shows 'Still due' and that amount
                    // in the due class. Otherwise, if ChangeDue is above zero, it shows 'CHANGE TO
                    // RETURN' and the change. Otherwise it shows a tick. With Due 0 and ChangeDue
                    // 20, the big figure is the 20 of change.
                    __builder.AddContent(589, Due > 0 ? "Still due" : ChangeDue > 0 ? "CHANGE TO RETURN" : "Paid in full");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(590, "\r\n                                ");
                    __builder.OpenElement(591, "div");
                    __builder.AddAttribute(592, "class", "pos-huge " + (Due > 0 ? "due" : "ok"));
                    __builder.AddContent(593, Due > 0 ? M(Due) : ChangeDue > 0 ? M(ChangeDue) : "✓");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(594, "\r\n                            ");
                    __builder.OpenElement(595, "div");
                    __builder.OpenElement(596, "div");
                    __builder.AddAttribute(597, "class", "pos-modes");
                    // Each mode is paired with its shortcut letter: C, U, D for Card and R for
                    // Credit. The button whose mode equals _payMode gets the on class.
                    foreach (var (mode, key) in new[] { ("Cash", "C"), ("UPI", "U"), ("Card", "D"), ("Credit", "R") })
                    {
                        __builder.OpenElement(598, "button");
                        __builder.AddAttribute(599, "class", "pos-mode " + (_payMode == mode ? "on" : ""));
                        // Tuple elements taken apart in a foreach are fresh locals on each pass,
                        // so each button's lambda passes its own mode to PickMode.
                        __builder.AddAttribute(600, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => PickMode(mode)));
                        __builder.OpenElement(601, "kbd");
                        __builder.AddContent(602, key);
                        __builder.CloseElement();
                        __builder.AddContent(603, mode);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    // The amount and reference fields exist only while something is still due.
                    // Once Due reaches zero they vanish, and the Complete button no longer needs
                    // typed text.
                    if (Due > 0)
                    {
                        __builder.OpenElement(604, "div");
                        __builder.AddAttribute(605, "class", "pos-label");
                        __builder.AddContent(606, _payMode);
                        __builder.AddContent(607, " amount");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(608, "\r\n                                    ");
                        __builder.OpenElement(609, "input");
                        __builder.AddAttribute(610, "id", "pos-pay");
                        __builder.AddAttribute(611, "class", "pos-input big");
                        __builder.AddAttribute(612, "inputmode", "decimal");
                        __builder.AddAttribute(613, "autocomplete", "off");
                        // The amount box binds value to _amtText, so whatever clears _amtText also
                        // empties the box on the next render.
                        __builder.AddAttribute(614, "value", _amtText);
                        __builder.AddAttribute(615, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _amtText = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        // A reference field is added for UPI and Card only. For UPI the label says
                        // whether the session requires the UTR; for Card it is marked optional.
                        if (_payMode is "UPI" or "Card")
                        {
                            __builder.OpenElement(616, "div");
                            __builder.AddAttribute(617, "class", "pos-label");
                            __builder.AddContent(618, _payMode != "UPI" ? "Reference (optional)" : _session.UpiRequireUtr ? "UTR - 12 digit UPI transaction number (needed)" : "UTR - 12 digit UPI transaction number");
                            __builder.CloseElement();
                            __builder.AddMarkupContent(619, "\r\n                                        ");
                            __builder.OpenElement(620, "input");
                            __builder.AddAttribute(621, "id", "pos-ref");
                            __builder.AddAttribute(622, "class", "pos-input");
                            __builder.AddAttribute(623, "autocomplete", "off");
                            __builder.AddAttribute(624, "value", _refText);
                            __builder.AddAttribute(625, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                                _refText = e.Value?.ToString() ?? string.Empty;
                            }));
                            __builder.CloseElement();
                        }
                    }
                    if (Due > 0)
                    {
                        __builder.OpenElement(626, "button");
                        __builder.AddAttribute(627, "class", "pos-btn part");
                        // The part-payment button calls AddLeg directly instead of going through
                        // Press, and it is offered only while something is still due.
                        __builder.AddAttribute(628, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, AddLeg));
                        __builder.AddContent(629, "Add as part payment (Enter)");
                        __builder.CloseElement();
                    }
                    // The UPI pay box needs three things at once: UPI mode chosen, something still
                    // due, and a non-empty UpiId on the session.
                    if (_payMode == "UPI" && Due > 0)
                    {
                        if (!string.IsNullOrEmpty(_session?.UpiId))
                        {
                            __builder.OpenComponent<UpiPayBox>(630);
                            __builder.AddComponentParameter(631, "Session", _session);
                            // The amount is whatever TypedAmount returns for the typed text, with
                            // Due as its second argument, capped at Due by Math.Min. With 300 due,
                            // a result of 500 is passed as 300 and a result of 200 stays 200.
                            __builder.AddComponentParameter(632, "Amount", Math.Min(Due, TypedAmount(_amtText, Due)));
                            __builder.AddComponentParameter(633, "Purpose", "Counter");
                            // CustomerId is the cart customer's Id for a named customer, and null
                            // for a walk-in or when the cart has no customer.
                            __builder.AddComponentParameter(634, "CustomerId", _cart.Customer is { IsWalkIn: false } pc ? pc.Id : (int?)null);
                            __builder.AddComponentParameter(635, "Note", _session.CounterCode + " bill");
                            // The box's OnUtr and OnVerified callbacks are routed to UpiUtrAsync
                            // and UpiVerifiedAsync on this component.
                            __builder.AddComponentParameter(636, "OnUtr", EventCallback.Factory.Create<string>(this, UpiUtrAsync));
                            __builder.AddComponentParameter(637, "OnVerified", EventCallback.Factory.Create(this, UpiVerifiedAsync));
                            // A reference capture stores the rendered box in _upiBox for other
                            // methods to reach. When the box stops rendering, Blazor does not
                            // reset the field, so it keeps the last instance.
                            __builder.AddComponentReferenceCapture(638, __value => {
                                _upiBox = (UpiPayBox)__value;
                            }
                            );
                            __builder.CloseComponent();
                        }
                    }
                    __builder.OpenElement(639, "div");
                    __builder.AddAttribute(640, "class", "pos-legs");
                    // Legs already added are listed in order, each with its reference when one was
                    // given and not blank.
                    foreach (var leg in _legs)
                    {
                        __builder.OpenElement(641, "div");
                        __builder.AddAttribute(642, "class", "pos-leg");
                        __builder.OpenElement(643, "span");
                        __builder.AddContent(644, leg.Mode);
                        __builder.AddContent(645, string.IsNullOrWhiteSpace(leg.ReferenceNo) ? "" : " · " + leg.ReferenceNo);
                        __builder.CloseElement();
                        __builder.OpenElement(646, "b");
                        __builder.AddContent(647, M(leg.Amount));
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    if (_payError != null)
                    {
                        __builder.OpenElement(648, "div");
                        __builder.AddAttribute(649, "class", "pos-error");
                        __builder.AddContent(650, _payError);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(651, "\r\n                        ");
                    __builder.OpenElement(652, "div");
                    __builder.AddAttribute(653, "class", "pos-actions");
                    __builder.OpenElement(654, "button");
                    __builder.AddAttribute(655, "class", "pos-btn");
                    __builder.AddAttribute(656, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(657, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(658, "\r\n                            ");
                    __builder.OpenElement(659, "button");
                    __builder.AddAttribute(660, "class", "pos-btn primary");
                    // Complete is disabled while saving, and also while something is due but the
                    // amount box is blank. With nothing due, an empty box is allowed, so a bill
                    // already covered by legs can be completed.
                    __builder.AddAttribute(661, "disabled", _busy || (Due > 0 && string.IsNullOrWhiteSpace(_amtText)));
                    __builder.AddAttribute(662, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F10")));
                    __builder.AddContent(663, _busy ? "Saving…" : "F10 · Complete bill");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Done:
                    // The done dialog needs _done. A positive ChangeReturned shows the change to
                    // hand back; otherwise a tick is shown.
                    if (_done != null)
                    {
                        __builder.OpenElement(664, "div");
                        __builder.AddAttribute(665, "class", "pos-dlg done");
                        __builder.OpenElement(666, "div");
                        __builder.AddAttribute(667, "class", "pos-dlg-title");
                        __builder.AddContent(668, "Bill ");
                        __builder.AddContent(669, _done.BillNo);
                        __builder.AddContent(670, " saved");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(671, "\r\n                    ");
                        __builder.AddMarkupContent(672, "<div class=\"pos-label\">Bill total</div>\r\n                    ");
                        __builder.OpenElement(673, "div");
                        __builder.AddAttribute(674, "class", "pos-big");
                        __builder.AddContent(675, M(_done.GrandTotal));
                        __builder.CloseElement();
                        if (_done.ChangeReturned > 0)
                        {
                            __builder.AddMarkupContent(676, "<div class=\"pos-label\">CHANGE TO RETURN</div>\r\n                        ");
                            __builder.OpenElement(677, "div");
                            __builder.AddAttribute(678, "class", "pos-huge ok");
                            __builder.AddContent(679, M(_done.ChangeReturned));
                            __builder.CloseElement();
                        }
                        else
                        {
                            __builder.AddMarkupContent(680, "<div class=\"pos-huge ok\">✓</div>");
                        }
                        __builder.OpenElement(681, "div");
                        __builder.AddAttribute(682, "class", "pos-sub");
                        // The payments are joined with a spaced dot, each as its mode then its
                        // amount, for example the cash leg followed by the UPI leg.
                        __builder.AddContent(683, string.Join("  ·  ", _done.Payments.Select(p => p.Mode + " " + M(p.Amount))));
                        __builder.CloseElement();
                        if (_doneNote != null)
                        {
                            __builder.OpenElement(684, "div");
                            __builder.AddAttribute(685, "class", "pos-note");
                            __builder.AddContent(686, _doneNote);
                            __builder.CloseElement();
                        }
                        // An optional mobile field, limited to 15 characters, sits beside a button
                        // that calls SendWhatsAppAsync directly.
                        __builder.OpenElement(687, "div");
                        __builder.AddAttribute(688, "class", "pos-wa");
                        __builder.OpenElement(689, "input");
                        __builder.AddAttribute(690, "class", "pos-input");
                        __builder.AddAttribute(691, "inputmode", "tel");
                        __builder.AddAttribute(692, "maxlength", "15");
                        __builder.AddAttribute(693, "placeholder", "Customer mobile (optional)");
                        __builder.AddAttribute(694, "value", _waPhone);
                        __builder.AddAttribute(695, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                            _waPhone = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(696, "\r\n                        ");
                        __builder.OpenElement(697, "button");
                        __builder.AddAttribute(698, "class", "pos-btn");
                        __builder.AddAttribute(699, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SendWhatsAppAsync));
                        __builder.AddContent(700, "WhatsApp bill");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(701, "\r\n                    ");
                        __builder.OpenElement(702, "div");
                        __builder.AddAttribute(703, "class", "pos-actions");
                        __builder.OpenElement(704, "button");
                        __builder.AddAttribute(705, "class", "pos-btn");
                        __builder.AddAttribute(706, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
                        __builder.AddMarkupContent(707, "F9 · Print again");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(708, "\r\n                        ");
                        __builder.OpenElement(709, "button");
                        __builder.AddAttribute(710, "class", "pos-btn primary");
                        __builder.AddAttribute(711, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddMarkupContent(712, "Enter · Next bill");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Customer:
                    __builder.OpenElement(713, "div");
                    __builder.AddAttribute(714, "class", "pos-dlg");
                    __builder.AddMarkupContent(715, "<div class=\"pos-dlg-title\">Customer <span class=\"pos-hint\">type mobile number · Up/Down · Enter select · Enter on empty = walk-in · Esc</span></div>\r\n                    ");
                    // The customer search box has no value binding; each keystroke goes to
                    // OnCustInputAsync.
                    __builder.OpenElement(716, "input");
                    __builder.AddAttribute(717, "id", "pos-cust");
                    __builder.AddAttribute(718, "class", "pos-input big");
                    __builder.AddAttribute(719, "inputmode", "tel");
                    __builder.AddAttribute(720, "autocomplete", "off");
                    __builder.AddAttribute(721, "placeholder", "Mobile number or name");
                    __builder.AddAttribute(722, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, OnCustInputAsync));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(723, "\r\n                    ");
                    __builder.OpenElement(724, "div");
                    __builder.AddAttribute(725, "class", "pos-list");
                    // Results are highlighted by _custIdx. Clicking one passes that customer to
                    // ChooseCustomer.
                    for (var __i = 0; __i < _custResults.Count; __i++)
                    {
                        var c = _custResults[__i];
                        var idx = __i;
                        __builder.OpenElement(726, "div");
                        __builder.AddAttribute(727, "class", "pos-row " + (idx == _custIdx ? "on" : ""));
                        __builder.AddAttribute(728, "role", "button");
                        __builder.AddAttribute(729, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseCustomer(c)));
                        __builder.OpenElement(730, "b");
                        __builder.AddContent(731, c.Name);
                        __builder.CloseElement();
                        __builder.OpenElement(732, "span");
                        __builder.AddContent(733, c.Phone);
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    if (_custResults.Count == 0)
                    {
                        __builder.OpenElement(734, "div");
                        __builder.AddAttribute(735, "class", "pos-empty");
                        // When nothing matches, the message depends on the trimmed query length.
                        // Fewer than three characters, such as '98' or '  ab ', shows the walk-in
                        // hint. Three or more shows 'No match'.
                        __builder.AddContent(736, _custQuery.Trim().Length < 3 ? "Walk-in customer is used when you press Enter on an empty box" : "No match");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(737, "\r\n                    ");
                    __builder.OpenElement(738, "div");
                    __builder.AddAttribute(739, "class", "pos-actions");
                    __builder.OpenElement(740, "button");
                    __builder.AddAttribute(741, "class", "pos-btn");
                    __builder.AddAttribute(742, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(743, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(744, "\r\n                        ");
                    __builder.OpenElement(745, "button");
                    __builder.AddAttribute(746, "class", "pos-btn");
                    // The walk-in button passes _walkIn to the same ChooseCustomer that a search
                    // result uses.
                    __builder.AddAttribute(747, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ChooseCustomer(_walkIn)));
                    __builder.AddContent(748, "Walk-in customer");
                    __builder.CloseElement();
                    // The new-customer button sends Insert and appears only when the session
                    // allows quick add.
                    if (_session?.AllowQuickAdd ?? false)
                    {
                        __builder.OpenElement(749, "button");
                        __builder.AddAttribute(750, "class", "pos-btn primary");
                        __builder.AddAttribute(751, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Insert")));
                        __builder.AddMarkupContent(752, "Ins · New customer");
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Discount:
                    __builder.OpenElement(753, "div");
                    __builder.AddAttribute(754, "class", "pos-dlg");
                    __builder.AddMarkupContent(755, "<div class=\"pos-dlg-title\">Discount <span class=\"pos-hint\">Tab switches bill / selected line · 10% or 50 · Enter apply · empty = remove · Esc</span></div>\r\n                    ");
                    __builder.OpenElement(756, "div");
                    __builder.AddAttribute(757, "class", "pos-modes");
                    __builder.OpenElement(758, "button");
                    // Whole bill is marked on while _discLine is false.
                    __builder.AddAttribute(759, "class", "pos-mode " + (!_discLine ? "on" : ""));
                    __builder.AddAttribute(760, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                        _discLine = false;
                    }));
                    __builder.AddContent(761, "Whole bill");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(762, "\r\n                        ");
                    __builder.OpenElement(763, "button");
                    __builder.AddAttribute(764, "class", "pos-mode " + (_discLine ? "on" : ""));
                    __builder.AddAttribute(765, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                        // Line mode switches on only when the cart has lines. With an empty cart
                        // the click leaves _discLine false, and whole bill stays chosen.
                        _discLine = _cart.Lines.Count > 0;
                    }));
                    __builder.AddContent(766, "Selected line");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    if (_discLine && _cart.Lines.Count > 0)
                    {
                        __builder.OpenElement(767, "div");
                        __builder.AddAttribute(768, "class", "pos-sub");
                        // Clamps _sel into range before indexing, so a stale selection names an
                        // end line: with three lines, _sel 5 gives index 2 and _sel -1 gives 0.
                        // The Count > 0 check above keeps Math.Clamp from receiving a maximum
                        // below its minimum, which would throw.
                        __builder.AddContent(769, _cart.Lines[Math.Clamp(_sel, 0, _cart.Lines.Count - 1)].Product.Name);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(770, "input");
                    __builder.AddAttribute(771, "id", "pos-disc");
                    __builder.AddAttribute(772, "class", "pos-input big");
                    __builder.AddAttribute(773, "autocomplete", "off");
                    __builder.AddAttribute(774, "placeholder", "e.g. 10%  or  50");
                    // The discount text is held exactly as typed in _discText; the box has no
                    // value binding, so re-renders leave it alone.
                    __builder.AddAttribute(775, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                        _discText = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    // Several dialogs share _payError for their error line, so a message left by
                    // one dialog shows in the next one unless it is cleared in between.
                    if (_payError != null)
                    {
                        __builder.OpenElement(776, "div");
                        __builder.AddAttribute(777, "class", "pos-error");
                        __builder.AddContent(778, _payError);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(779, "div");
                    __builder.AddAttribute(780, "class", "pos-actions");
                    __builder.OpenElement(781, "button");
                    __builder.AddAttribute(782, "class", "pos-btn");
                    __builder.AddAttribute(783, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(784, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(785, "\r\n                        ");
                    __builder.OpenElement(786, "button");
                    __builder.AddAttribute(787, "class", "pos-btn primary");
                    __builder.AddAttribute(788, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(789, "Enter · Apply");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Value:
                    __builder.OpenElement(790, "div");
                    __builder.AddAttribute(791, "class", "pos-dlg small");
                    __builder.OpenElement(792, "div");
                    __builder.AddAttribute(793, "class", "pos-dlg-title");
                    // The title says Rate or Quantity according to _valueIsRate, then names the
                    // line. A null _valueLine leaves the name blank.
                    __builder.AddContent(794, _valueIsRate ? "Rate" : "Quantity");
                    __builder.AddMarkupContent(795, " · ");
                    __builder.AddContent(796, _valueLine?.Name);
                    __builder.CloseElement();
                    // For rate edits the dialog lists reference prices: the selling price, shown
                    // as zero when the product has none, then MRP and the lowest rate only when
                    // each is above zero.
                    if (_valueIsRate && _valueLine is { } vl)
                    {
                        __builder.OpenElement(797, "div");
                        __builder.AddAttribute(798, "class", "pos-sub");
                        __builder.AddContent(799, "Selling price ");
                        __builder.AddContent(800, M(vl.Product.Rate ?? 0));
                        __builder.AddContent(801, vl.Product.Mrp is > 0 ? " · MRP " + M(vl.Product.Mrp!.Value) : "");
                        __builder.AddContent(802, vl.Product.MinRate is > 0 ? " · lowest " + M(vl.Product.MinRate!.Value) : "");
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(803, "input");
                    __builder.AddAttribute(804, "id", "pos-value");
                    __builder.AddAttribute(805, "class", "pos-input big");
                    __builder.AddAttribute(806, "inputmode", "decimal");
                    __builder.AddAttribute(807, "autocomplete", "off");
                    // The box shows _valueText, so whatever that field holds when the dialog
                    // renders appears pre-filled.
                    __builder.AddAttribute(808, "value", _valueText);
                    __builder.AddAttribute(809, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                        _valueText = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    if (_payError != null)
                    {
                        __builder.OpenElement(810, "div");
                        __builder.AddAttribute(811, "class", "pos-error");
                        __builder.AddContent(812, _payError);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(813, "div");
                    __builder.AddAttribute(814, "class", "pos-actions");
                    __builder.OpenElement(815, "button");
                    __builder.AddAttribute(816, "class", "pos-btn");
                    __builder.AddAttribute(817, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(818, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(819, "\r\n                        ");
                    __builder.OpenElement(820, "button");
                    __builder.AddAttribute(821, "class", "pos-btn primary");
                    __builder.AddAttribute(822, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(823, "Enter · OK");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.NewItem:
                    __builder.OpenElement(824, "div");
                    __builder.AddAttribute(825, "class", "pos-dlg");
                    __builder.AddMarkupContent(826, "<div class=\"pos-dlg-title\">New item <span class=\"pos-hint\">Tab between fields · Enter save · Esc</span></div>\r\n                    ");
                    __builder.AddMarkupContent(827, "<div class=\"pos-label\">Name</div>\r\n                    ");
                    __builder.OpenElement(828, "input");
                    __builder.AddAttribute(829, "id", "pos-ni-name");
                    __builder.AddAttribute(830, "class", "pos-input big");
                    __builder.AddAttribute(831, "maxlength", "200");
                    __builder.AddAttribute(832, "autocomplete", "off");
                    __builder.AddAttribute(833, "value", _niName);
                    __builder.AddAttribute(834, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _niName = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(835, "\r\n                    ");
                    __builder.OpenElement(836, "div");
                    __builder.AddAttribute(837, "class", "pos-two");
                    __builder.OpenElement(838, "div");
                    __builder.OpenElement(839, "div");
                    __builder.AddAttribute(840, "class", "pos-label");
                    __builder.AddContent(841, "Selling price ");
                    // The price label's suffix is empty for bill types that charge no tax.
                    // Otherwise it reads '(with GST)' or '(before GST)' from PricesIncludeTax; ??
                    // binds before ?:, so a null session counts as before GST.
                    __builder.AddContent(842, !PosBillTypes.ChargesTax(_session?.BillType) ? "" : (_session?.PricesIncludeTax ?? false ? "(with GST)" : "(before GST)"));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(843, "\r\n                            ");
                    __builder.OpenElement(844, "input");
                    __builder.AddAttribute(845, "id", "pos-ni-rate");
                    __builder.AddAttribute(846, "class", "pos-input");
                    __builder.AddAttribute(847, "inputmode", "decimal");
                    __builder.AddAttribute(848, "autocomplete", "off");
                    __builder.AddAttribute(849, "value", _niRate);
                    __builder.AddAttribute(850, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _niRate = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(851, "\r\n                        ");
                    __builder.OpenElement(852, "div");
                    __builder.AddMarkupContent(853, "<div class=\"pos-label\">MRP (optional)</div>\r\n                            ");
                    __builder.OpenElement(854, "input");
                    __builder.AddAttribute(855, "class", "pos-input");
                    __builder.AddAttribute(856, "inputmode", "decimal");
                    __builder.AddAttribute(857, "autocomplete", "off");
                    __builder.AddAttribute(858, "value", _niMrp);
                    __builder.AddAttribute(859, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _niMrp = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(860, "\r\n                        ");
                    __builder.OpenElement(861, "div");
                    __builder.AddMarkupContent(862, "<div class=\"pos-label\">Barcode (optional)</div>\r\n                            ");
                    __builder.OpenElement(863, "input");
                    __builder.AddAttribute(864, "class", "pos-input");
                    __builder.AddAttribute(865, "maxlength", "100");
                    __builder.AddAttribute(866, "autocomplete", "off");
                    __builder.AddAttribute(867, "value", _niBarcode);
                    __builder.AddAttribute(868, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _niBarcode = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    __builder.CloseElement();
                    // The GST picker appears only for tax-charging bill types. Its options are a
                    // blank choice, '0' for no GST, then each entry of _taxOptions by Id.
                    if (PosBillTypes.ChargesTax(_session?.BillType))
                    {
                        __builder.OpenElement(869, "div");
                        __builder.AddMarkupContent(870, "<div class=\"pos-label\">GST</div>\r\n                                ");
                        __builder.OpenElement(871, "select");
                        __builder.AddAttribute(872, "class", "pos-input");
                        __builder.AddAttribute(873, "value", BindConverter.FormatValue(_niTax));
                        // A two-way binder: the select shows _niTax and each change writes the
                        // chosen value back. SetUpdatesAttributeName tells the renderer that the
                        // browser itself updates value.
                        __builder.AddAttribute(874, "onchange", EventCallback.Factory.CreateBinder(this, __value => _niTax = __value, _niTax));
                        __builder.SetUpdatesAttributeName("value");
                        __builder.OpenElement(875, "option");
                        __builder.AddAttribute(876, "value");
                        __builder.AddMarkupContent(877, "— choose —");
                        __builder.CloseElement();
                        __builder.OpenElement(878, "option");
                        __builder.AddAttribute(879, "value", "0");
                        __builder.AddContent(880, "No GST");
                        __builder.CloseElement();
                        foreach (var t in _taxOptions)
                        {
                            __builder.OpenElement(881, "option");
                            __builder.AddAttribute(882, "value", t.Id);
                            __builder.AddContent(883, t.Name);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(884, "\r\n                    ");
                    __builder.AddMarkupContent(885, "<div class=\"pos-note\">Stock is not counted for an item added here; switch it on later in Products.</div>");
                    if (_payError != null)
                    {
                        __builder.OpenElement(886, "div");
                        __builder.AddAttribute(887, "class", "pos-error");
                        __builder.AddContent(888, _payError);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(889, "div");
                    __builder.AddAttribute(890, "class", "pos-actions");
                    __builder.OpenElement(891, "button");
                    __builder.AddAttribute(892, "class", "pos-btn");
                    __builder.AddAttribute(893, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(894, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(895, "\r\n                        ");
                    __builder.OpenElement(896, "button");
                    __builder.AddAttribute(897, "class", "pos-btn primary");
                    // Save is disabled while _busy is true, and its label switches to 'Saving…'
                    // for the same period.
                    __builder.AddAttribute(898, "disabled", _busy);
                    __builder.AddAttribute(899, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddContent(900, _busy ? "Saving…" : "Enter · Save and add");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.NewCustomer:
                    __builder.OpenElement(901, "div");
                    __builder.AddAttribute(902, "class", "pos-dlg");
                    __builder.AddMarkupContent(903, "<div class=\"pos-dlg-title\">New customer</div>\r\n                    ");
                    __builder.AddMarkupContent(904, "<div class=\"pos-label\">Mobile number</div>\r\n                    ");
                    __builder.OpenElement(905, "input");
                    __builder.AddAttribute(906, "id", "pos-nc-phone");
                    __builder.AddAttribute(907, "class", "pos-input big");
                    __builder.AddAttribute(908, "inputmode", "tel");
                    __builder.AddAttribute(909, "maxlength", "15");
                    __builder.AddAttribute(910, "autocomplete", "off");
                    __builder.AddAttribute(911, "value", _ncPhone);
                    // The phone is held as typed in _ncPhone, limited to 15 characters by the
                    // input.
                    __builder.AddAttribute(912, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _ncPhone = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    __builder.AddMarkupContent(913, "\r\n                    ");
                    __builder.AddMarkupContent(914, "<div class=\"pos-label\">Name</div>\r\n                    ");
                    __builder.OpenElement(915, "input");
                    __builder.AddAttribute(916, "id", "pos-nc-name");
                    __builder.AddAttribute(917, "class", "pos-input big");
                    __builder.AddAttribute(918, "maxlength", "200");
                    __builder.AddAttribute(919, "autocomplete", "off");
                    __builder.AddAttribute(920, "value", _ncName);
                    __builder.AddAttribute(921, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, e => {
                        _ncName = e.Value?.ToString() ?? string.Empty;
                    }));
                    __builder.CloseElement();
                    if (_payError != null)
                    {
                        __builder.OpenElement(922, "div");
                        __builder.AddAttribute(923, "class", "pos-error");
                        __builder.AddContent(924, _payError);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(925, "div");
                    __builder.AddAttribute(926, "class", "pos-actions");
                    __builder.OpenElement(927, "button");
                    __builder.AddAttribute(928, "class", "pos-btn");
                    __builder.AddAttribute(929, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(930, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(931, "\r\n                        ");
                    __builder.OpenElement(932, "button");
                    __builder.AddAttribute(933, "class", "pos-btn primary");
                    __builder.AddAttribute(934, "disabled", _busy);
                    __builder.AddAttribute(935, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddContent(936, _busy ? "Saving…" : "Enter · Save");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Due:
                    // The dues dialog needs _dues. dd is the customer's outstanding summary, used
                    // for the title, the bill table and the pay box.
                    if (_dues is { } dd)
                    {
                        __builder.OpenElement(937, "div");
                        __builder.AddAttribute(938, "class", "pos-dlg");
                        __builder.OpenElement(939, "div");
                        __builder.AddAttribute(940, "class", "pos-dlg-title");
                        __builder.AddMarkupContent(941, "Receive due · ");
                        __builder.AddContent(942, dd.Name);
                        __builder.AddContent(943, " ");
                        __builder.AddMarkupContent(944, "<span class=\"pos-hint\">Enter save · Esc</span>");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(945, "\r\n                    ");
                        __builder.OpenElement(946, "div");
                        __builder.AddAttribute(947, "class", "pos-sub");
                        __builder.AddContent(948, "Total due ");
                        __builder.AddContent(949, M(dd.Outstanding));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(950, "\r\n                    ");
                        __builder.OpenElement(951, "table");
                        __builder.AddAttribute(952, "class", "pos-table");
                        // At most six bills are listed. With nine bills, the first six in dd.Bills
                        // order appear and a final row reads 'and 3 more bills'.
                        foreach (var b in dd.Bills.Take(6))
                        {
                            __builder.OpenElement(953, "tr");
                            __builder.OpenElement(954, "td");
                            __builder.AddContent(955, b.DocumentNo);
                            __builder.CloseElement();
                            __builder.OpenElement(956, "td");
                            __builder.AddContent(957, b.DocumentDate.ToString("dd-MM-yy"));
                            __builder.CloseElement();
                            __builder.OpenElement(958, "td");
                            __builder.AddAttribute(959, "class", "r");
                            __builder.AddContent(960, M(b.Balance));
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        if (dd.Bills.Count > 6)
                        {
                            __builder.OpenElement(961, "tr");
                            __builder.OpenElement(962, "td");
                            __builder.AddAttribute(963, "colspan", "3");
                            __builder.AddContent(964, "and ");
                            __builder.AddContent(965, dd.Bills.Count - 6);
                            __builder.AddContent(966, " more bills");
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(967, "\r\n                    ");
                        __builder.OpenElement(968, "div");
                        __builder.AddAttribute(969, "class", "pos-modes");
                        // Dues accept Cash, UPI or Card; there is no Credit choice here, unlike
                        // the bill payment modes.
                        foreach (var m in new[] { "Cash", "UPI", "Card" })
                        {
                            __builder.OpenElement(970, "button");
                            __builder.AddAttribute(971, "class", "pos-mode " + (_dueMode == m ? "on" : ""));
                            // A click sets _dueMode directly. The foreach variable is fresh on
                            // each pass, so each button sets its own mode.
                            __builder.AddAttribute(972, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _dueMode = m));
                            __builder.AddContent(973, m);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(974, "\r\n                    ");
                        __builder.AddMarkupContent(975, "<div class=\"pos-label\">Amount received (oldest bill is paid first)</div>\r\n                    ");
                        __builder.OpenElement(976, "input");
                        __builder.AddAttribute(977, "id", "pos-due");
                        __builder.AddAttribute(978, "class", "pos-input big");
                        __builder.AddAttribute(979, "inputmode", "decimal");
                        __builder.AddAttribute(980, "autocomplete", "off");
                        __builder.AddAttribute(981, "value", _dueAmount);
                        __builder.AddAttribute(982, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _dueAmount = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        // A reference field shows for any mode other than cash. It is labelled as
                        // a UTR for UPI and optional otherwise, and it binds _dueRef.
                        if (_dueMode != "Cash")
                        {
                            __builder.OpenElement(983, "div");
                            __builder.AddAttribute(984, "class", "pos-label");
                            __builder.AddContent(985, _dueMode == "UPI" ? "UTR - 12 digit UPI transaction number" : "Reference (optional)");
                            __builder.CloseElement();
                            __builder.AddContent(986, " ");
                            __builder.OpenElement(987, "input");
                            __builder.AddAttribute(988, "class", "pos-input");
                            __builder.AddAttribute(989, "maxlength", "100");
                            __builder.AddAttribute(990, "autocomplete", "off");
                            __builder.AddAttribute(991, "value", _dueRef);
                            __builder.AddAttribute(992, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                                _dueRef = e.Value?.ToString() ?? string.Empty;
                            }));
                            __builder.CloseElement();
                        }
                        // The dues pay box uses the same UpiId check as at billing. Its amount is
                        // TypedAmount with 0 as the second argument and no cap. Its OnUtr writes
                        // the UTR straight into _dueRef, which fills the reference box on the next
                        // render.
                        if (_dueMode == "UPI")
                        {
                            if (!string.IsNullOrEmpty(_session?.UpiId))
                            {
                                __builder.OpenComponent<UpiPayBox>(993);
                                __builder.AddComponentParameter(994, "Session", _session);
                                __builder.AddComponentParameter(995, "Amount", TypedAmount(_dueAmount, 0));
                                __builder.AddComponentParameter(996, "Purpose", "Due");
                                // CustomerId comes from the dues record, not from the cart's
                                // customer.
                                __builder.AddComponentParameter(997, "CustomerId", (int?)dd.CustomerId);
                                __builder.AddComponentParameter(998, "Note", "Due " + dd.Name);
                                __builder.AddComponentParameter(999, "OnUtr", EventCallback.Factory.Create<string>(this, u => _dueRef = u));
                                // The dues box is captured into _dueBox, so it never replaces the
                                // billing box held in _upiBox.
                                __builder.AddComponentReferenceCapture(1000, __value => {
                                    _dueBox = (UpiPayBox)__value;
                                }
                                );
                                __builder.CloseComponent();
                            }
                        }
                        if (_payError != null)
                        {
                            __builder.OpenElement(1001, "div");
                            __builder.AddAttribute(1002, "class", "pos-error");
                            __builder.AddContent(1003, _payError);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1004, "div");
                        __builder.AddAttribute(1005, "class", "pos-actions");
                        __builder.OpenElement(1006, "button");
                        __builder.AddAttribute(1007, "class", "pos-btn");
                        __builder.AddAttribute(1008, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                        __builder.AddMarkupContent(1009, "Esc · Back");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1010, "\r\n                        ");
                        __builder.OpenElement(1011, "button");
                        __builder.AddAttribute(1012, "class", "pos-btn primary");
                        __builder.AddAttribute(1013, "disabled", _busy);
                        __builder.AddAttribute(1014, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddContent(1015, _busy ? "Saving…" : "Enter · Receive");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Cash:
                    // The cash dialog needs _cashOptions. co supplies the bank flag and the two
                    // head lists.
                    if (_cashOptions is { } co)
                    {
                        __builder.OpenElement(1016, "div");
                        __builder.AddAttribute(1017, "class", "pos-dlg");
                        __builder.AddMarkupContent(1018, "<div class=\"pos-dlg-title\">Cash in / out of the drawer <span class=\"pos-hint\">Enter save · Esc</span></div>\r\n                    ");
                        __builder.OpenElement(1019, "div");
                        __builder.AddAttribute(1020, "class", "pos-modes");
                        __builder.OpenElement(1021, "button");
                        __builder.AddAttribute(1022, "class", "pos-mode " + (!_cashIn ? "on" : ""));
                        // The direction buttons call SetCash; cash out is listed first.
                        __builder.AddAttribute(1023, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetCash(false)));
                        __builder.AddContent(1024, "Cash out");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1025, "\r\n                        ");
                        __builder.OpenElement(1026, "button");
                        __builder.AddAttribute(1027, "class", "pos-mode " + (_cashIn ? "on" : ""));
                        __builder.AddAttribute(1028, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetCash(true)));
                        __builder.AddContent(1029, "Cash in");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1030, "\r\n                    ");
                        __builder.OpenElement(1031, "div");
                        __builder.AddAttribute(1032, "class", "pos-modes");
                        __builder.OpenElement(1033, "button");
                        // Any _cashKind other than Bank, including an empty one, lights the first
                        // kind button, whose label follows the direction.
                        __builder.AddAttribute(1034, "class", "pos-mode " + (_cashKind != "Bank" ? "on" : ""));
                        __builder.AddAttribute(1035, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                            // Choosing the non-bank kind sets it from the direction, Income for
                            // cash in and Expense for cash out, and clears _cashHead so a head
                            // from the other list is not kept.
                            _cashKind = _cashIn ? "Income" : "Expense";
                            _cashHead = "";
                        }));
                        __builder.AddContent(1036, _cashIn ? "Other income" : "Expense");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1037, "\r\n                        ");
                        __builder.OpenElement(1038, "button");
                        __builder.AddAttribute(1039, "class", "pos-mode " + (_cashKind == "Bank" ? "on" : ""));
                        // The bank button is disabled when co reports no bank. Its label reads
                        // 'Brought from bank' for cash in and 'Deposited in bank' for cash out.
                        __builder.AddAttribute(1040, "disabled", !co.HasBank);
                        __builder.AddAttribute(1041, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _cashKind = "Bank"));
                        __builder.AddContent(1042, _cashIn ? "Brought from bank" : "Deposited in bank");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        // The head picker is hidden for Bank. Otherwise the list is income heads
                        // for cash in and expense heads for cash out.
                        if (_cashKind != "Bank")
                        {
                            var heads = _cashIn ? co.IncomeHeads : co.ExpenseHeads;
                            __builder.OpenElement(1043, "div");
                            __builder.AddAttribute(1044, "class", "pos-label");
                            __builder.AddContent(1045, _cashIn ? "Received for" : "Spent on");
                            __builder.CloseElement();
                            __builder.AddMarkupContent(1046, "\r\n                        ");
                            __builder.OpenElement(1047, "select");
                            __builder.AddAttribute(1048, "class", "pos-input");
                            __builder.AddAttribute(1049, "value", BindConverter.FormatValue(_cashHead));
                            __builder.AddAttribute(1050, "onchange", EventCallback.Factory.CreateBinder(this, __value => _cashHead = __value, _cashHead));
                            __builder.SetUpdatesAttributeName("value");
                            __builder.OpenElement(1051, "option");
                            __builder.AddAttribute(1052, "value");
                            __builder.AddMarkupContent(1053, "— choose —");
                            __builder.CloseElement();
                            foreach (var h in heads)
                            {
                                __builder.OpenElement(1054, "option");
                                __builder.AddAttribute(1055, "value", h.Id);
                                __builder.AddContent(1056, h.Name);
                                __builder.CloseElement();
                            }
                            __builder.CloseElement();
                            // With an empty head list only the blank option remains, and a note
                            // points the cashier to Finance.
                            if (heads.Count == 0)
                            {
                                __builder.OpenElement(1057, "div");
                                __builder.AddAttribute(1058, "class", "pos-note");
                                __builder.AddContent(1059, "Add ");
                                __builder.AddContent(1060, _cashIn ? "an income" : "an expense");
                                __builder.AddContent(1061, " head under Finance first.");
                                __builder.CloseElement();
                            }
                        }
                        __builder.AddMarkupContent(1062, "<div class=\"pos-label\">Amount</div>\r\n                    ");
                        __builder.OpenElement(1063, "input");
                        __builder.AddAttribute(1064, "id", "pos-cash");
                        __builder.AddAttribute(1065, "class", "pos-input big");
                        __builder.AddAttribute(1066, "inputmode", "decimal");
                        __builder.AddAttribute(1067, "autocomplete", "off");
                        __builder.AddAttribute(1068, "value", _cashAmount);
                        __builder.AddAttribute(1069, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _cashAmount = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1070, "\r\n                    ");
                        __builder.AddMarkupContent(1071, "<div class=\"pos-label\">Note (optional)</div>\r\n                    ");
                        __builder.OpenElement(1072, "input");
                        __builder.AddAttribute(1073, "class", "pos-input");
                        __builder.AddAttribute(1074, "maxlength", "200");
                        __builder.AddAttribute(1075, "autocomplete", "off");
                        __builder.AddAttribute(1076, "value", _cashNote);
                        __builder.AddAttribute(1077, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _cashNote = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        if (_payError != null)
                        {
                            __builder.OpenElement(1078, "div");
                            __builder.AddAttribute(1079, "class", "pos-error");
                            __builder.AddContent(1080, _payError);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1081, "div");
                        __builder.AddAttribute(1082, "class", "pos-actions");
                        __builder.OpenElement(1083, "button");
                        __builder.AddAttribute(1084, "class", "pos-btn");
                        __builder.AddAttribute(1085, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                        __builder.AddMarkupContent(1086, "Esc · Back");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1087, "\r\n                        ");
                        __builder.OpenElement(1088, "button");
                        __builder.AddAttribute(1089, "class", "pos-btn primary");
                        __builder.AddAttribute(1090, "disabled", _busy);
                        __builder.AddAttribute(1091, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddContent(1092, _busy ? "Saving…" : "Enter · Save");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Slip:
                    // The slip dialog needs _slip. SlipTitle builds its heading from it.
                    if (_slip is { } sl)
                    {
                        __builder.OpenElement(1093, "div");
                        __builder.AddAttribute(1094, "class", "pos-dlg done");
                        __builder.OpenElement(1095, "div");
                        __builder.AddAttribute(1096, "class", "pos-dlg-title");
                        __builder.AddContent(1097, SlipTitle(sl));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1098, "\r\n                    ");
                        __builder.OpenElement(1099, "div");
                        __builder.AddAttribute(1100, "class", "pos-big");
                        __builder.AddContent(1101, M(sl.Amount));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1102, "\r\n                    ");
                        __builder.OpenElement(1103, "div");
                        __builder.AddAttribute(1104, "class", "pos-sub");
                        __builder.AddContent(1105, sl.Description);
                        __builder.AddMarkupContent(1106, " · ");
                        __builder.AddContent(1107, sl.Mode);
                        __builder.CloseElement();
                        // The remaining balance line shows whenever BalanceAfter has a value,
                        // including zero.
                        if (sl.BalanceAfter is { } rest)
                        {
                            __builder.OpenElement(1108, "div");
                            __builder.AddAttribute(1109, "class", "pos-sub");
                            __builder.AddContent(1110, "Still due: ");
                            __builder.OpenElement(1111, "b");
                            __builder.AddContent(1112, M(rest));
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        if (_doneNote != null)
                        {
                            __builder.OpenElement(1113, "div");
                            __builder.AddAttribute(1114, "class", "pos-note");
                            __builder.AddContent(1115, _doneNote);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1116, "div");
                        __builder.AddAttribute(1117, "class", "pos-actions");
                        __builder.OpenElement(1118, "button");
                        __builder.AddAttribute(1119, "class", "pos-btn");
                        __builder.AddAttribute(1120, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
                        __builder.AddMarkupContent(1121, "F9 · Print slip");
                        __builder.CloseElement();
                        // WhatsApp sharing is offered only when the slip has a customer name.
                        if (sl.CustomerName != null)
                        {
                            __builder.OpenElement(1122, "button");
                            __builder.AddAttribute(1123, "class", "pos-btn");
                            __builder.AddAttribute(1124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareSlipAsync));
                            __builder.AddContent(1125, "WhatsApp");
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1126, "button");
                        __builder.AddAttribute(1127, "class", "pos-btn primary");
                        __builder.AddAttribute(1128, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddMarkupContent(1129, "Enter · Done");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Options:
                    // The options dialog lists the ways mf can be sold; Choices(mf) supplies the
                    // rows.
                    if (_choosing is { } mf)
                    {
                        __builder.OpenElement(1130, "div");
                        __builder.AddAttribute(1131, "class", "pos-dlg");
                        __builder.OpenElement(1132, "div");
                        __builder.AddAttribute(1133, "class", "pos-dlg-title");
                        __builder.AddContent(1134, mf.Name);
                        __builder.AddContent(1135, " ");
                        __builder.AddMarkupContent(1136, "<span class=\"pos-hint\">Up/Down · Enter · Esc</span>");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1137, "\r\n                    ");
                        __builder.OpenElement(1138, "div");
                        __builder.AddAttribute(1139, "class", "pos-list");
                        // A row from Choices may be null. A null row stands for the item itself,
                        // labelled 'Single' and priced at mf.Rate; other rows use their own name,
                        // factor and rate.
                        var opts = Choices(mf);
                        for (var __i = 0; __i < opts.Count; __i++)
                        {
                            var o = opts[__i];
                            var i = __i;
                            __builder.OpenElement(1140, "div");
                            __builder.AddAttribute(1141, "class", "pos-row " + (i == _chooseIdx ? "on" : ""));
                            __builder.AddAttribute(1142, "role", "button");
                            // Clicking sets _chooseIdx before TakeChosen runs, so TakeChosen works
                            // on the clicked row rather than the previously highlighted one.
                            __builder.AddAttribute(1143, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                                _chooseIdx = i;
                                TakeChosen();
                            }));
                            __builder.OpenElement(1144, "b");
                            __builder.AddContent(1145, o?.Name ?? "Single");
                            __builder.CloseElement();
                            __builder.OpenElement(1146, "span");
                            // Factor text appears only for an option whose factor is not 1, for
                            // example '6 units'.
                            __builder.AddContent(1147, o != null && o.Factor != 1 ? $"{o.Factor:0.###} units" : "");
                            __builder.CloseElement();
                            __builder.AddMarkupContent(1148, "\r\n                                ");
                            __builder.OpenElement(1149, "span");
                            __builder.AddAttribute(1150, "class", "r");
                            // The ternary picks the nullable rate and the pattern match tests it:
                            // a value is formatted, null shows 'no price'.
                            __builder.AddContent(1151, (o == null ? mf.Rate : o.Rate) is decimal r ? M(r) : "no price");
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1152, "\r\n                    ");
                        __builder.OpenElement(1153, "div");
                        __builder.AddAttribute(1154, "class", "pos-actions");
                        __builder.OpenElement(1155, "button");
                        __builder.AddAttribute(1156, "class", "pos-btn");
                        __builder.AddAttribute(1157, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                        __builder.AddMarkupContent(1158, "Esc · Back");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Held:
                    __builder.OpenElement(1159, "div");
                    __builder.AddAttribute(1160, "class", "pos-dlg");
                    __builder.AddMarkupContent(1161, "<div class=\"pos-dlg-title\">Held bills <span class=\"pos-hint\">Up/Down · Enter resume · Del discard · Esc</span></div>\r\n                    ");
                    __builder.OpenElement(1162, "div");
                    __builder.AddAttribute(1163, "class", "pos-list");
                    // Held bills list. A click sets _heldIdx and calls ResumeHeldAsync inside a
                    // void lambda without awaiting it, so the render that follows the click runs
                    // as soon as that method first yields.
                    for (var __i = 0; __i < _heldRows.Count; __i++)
                    {
                        var h = _heldRows[__i];
                        var idx = __i;
                        __builder.OpenElement(1164, "div");
                        __builder.AddAttribute(1165, "class", "pos-row " + (idx == _heldIdx ? "on" : ""));
                        __builder.AddAttribute(1166, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                            _heldIdx = idx;
                            ResumeHeldAsync();
                        }));
                        __builder.OpenElement(1167, "b");
                        // A row with LocalId set shows a dot; otherwise it shows '#' followed by
                        // the Id, for example '#57'.
                        __builder.AddContent(1168, h.LocalId != null ? "•" : "#" + h.Id);
                        __builder.CloseElement();
                        __builder.OpenElement(1169, "span");
                        __builder.AddContent(1170, h.Label);
                        __builder.AddMarkupContent(1171, " · ");
                        __builder.AddContent(1172, h.Items);
                        __builder.AddContent(1173, " items");
                        __builder.CloseElement();
                        __builder.OpenElement(1174, "span");
                        __builder.AddAttribute(1175, "class", "r");
                        __builder.AddContent(1176, M(h.Total));
                        __builder.CloseElement();
                        __builder.OpenElement(1177, "span");
                        __builder.AddAttribute(1178, "class", "pos-tag");
                        // Times print in 24-hour HH:mm form.
                        __builder.AddContent(1179, h.At.ToString("HH:mm"));
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1180, "\r\n                    ");
                    __builder.OpenElement(1181, "div");
                    __builder.AddAttribute(1182, "class", "pos-actions");
                    __builder.OpenElement(1183, "button");
                    __builder.AddAttribute(1184, "class", "pos-btn");
                    __builder.AddAttribute(1185, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(1186, "Esc · Back");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1187, "\r\n                        ");
                    __builder.OpenElement(1188, "button");
                    __builder.AddAttribute(1189, "class", "pos-btn");
                    __builder.AddAttribute(1190, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Delete")));
                    __builder.AddMarkupContent(1191, "Del · Discard");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1192, "\r\n                        ");
                    __builder.OpenElement(1193, "button");
                    __builder.AddAttribute(1194, "class", "pos-btn primary");
                    __builder.AddAttribute(1195, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(1196, "Enter · Resume");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Recent:
                    __builder.OpenElement(1197, "div");
                    __builder.AddAttribute(1198, "class", "pos-dlg");
                    __builder.AddMarkupContent(1199, "<div class=\"pos-dlg-title\">Recent bills <span class=\"pos-hint\">Up/Down · Enter print · Shift+Enter A4 PDF · <kbd>F6</kbd> return · <kbd>F5</kbd> void · Del discard offline · <kbd>F8</kbd> retry refused · Esc</span></div>\r\n                    ");
                    __builder.OpenElement(1200, "div");
                    __builder.AddAttribute(1201, "class", "pos-list");
                    // Recent bills list. A click sets _recentIdx and calls ReprintFromListAsync,
                    // also without an await.
                    for (var __i = 0; __i < _recentRows.Count; __i++)
                    {
                        var r = _recentRows[__i];
                        var idx = __i;
                        __builder.OpenElement(1202, "div");
                        __builder.AddAttribute(1203, "class", "pos-row " + (idx == _recentIdx ? "on" : ""));
                        __builder.AddAttribute(1204, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                            _recentIdx = idx;
                            ReprintFromListAsync();
                        }));
                        __builder.OpenElement(1205, "b");
                        __builder.AddContent(1206, r.BillNo);
                        __builder.CloseElement();
                        __builder.OpenElement(1207, "span");
                        __builder.AddContent(1208, r.Customer);
                        __builder.CloseElement();
                        __builder.OpenElement(1209, "span");
                        __builder.AddAttribute(1210, "class", "r");
                        __builder.AddContent(1211, M(r.Total));
                        __builder.CloseElement();
                        __builder.OpenElement(1212, "span");
                        // Status tag class: Rejected or Voided gets bad, Offline gets warn, and
                        // any other status gets no extra class.
                        __builder.AddAttribute(1213, "class", "pos-tag " + (r.Status is "Rejected" or "Voided" ? "bad" : r.Status == "Offline" ? "warn" : ""));
                        __builder.AddContent(1214, r.Status);
                        __builder.CloseElement();
                        __builder.OpenElement(1215, "span");
                        __builder.AddAttribute(1216, "class", "pos-tag");
                        __builder.AddContent(1217, r.At.ToString("HH:mm"));
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    // The refusal line reads the row at _recentIdx, guarded only by the list being
                    // non-empty. Whenever rows exist, _recentIdx must stay inside the list, or the
                    // indexer throws during render.
                    if (_recentRows.Count > 0 && _recentRows[_recentIdx].Error is { } refusal)
                    {
                        __builder.OpenElement(1218, "div");
                        __builder.AddAttribute(1219, "class", "pos-error");
                        __builder.AddContent(1220, "The server refused this bill: ");
                        __builder.AddContent(1221, refusal);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(1222, "div");
                    __builder.AddAttribute(1223, "class", "pos-actions");
                    __builder.OpenElement(1224, "button");
                    __builder.AddAttribute(1225, "class", "pos-btn");
                    __builder.AddAttribute(1226, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F6")));
                    __builder.AddMarkupContent(1227, "F6 · Return items");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1228, "\r\n                        ");
                    __builder.OpenElement(1229, "button");
                    __builder.AddAttribute(1230, "class", "pos-btn");
                    __builder.AddAttribute(1231, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F5")));
                    __builder.AddMarkupContent(1232, "F5 · Void bill");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1233, "\r\n                        ");
                    __builder.OpenElement(1234, "button");
                    __builder.AddAttribute(1235, "class", "pos-btn");
                    // WhatsApp calls ShareRecentAsync directly; the other buttons pass the key
                    // names from the hint to Press.
                    __builder.AddAttribute(1236, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareRecentAsync));
                    __builder.AddContent(1237, "WhatsApp");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1238, "\r\n                        ");
                    __builder.OpenElement(1239, "button");
                    __builder.AddAttribute(1240, "class", "pos-btn primary");
                    __builder.AddAttribute(1241, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(1242, "Enter · Print");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Return:
                    if (_retBill is { } rb)
                    {
                        var lines = rb.Lines.Where(l => Returnable(l) > 0).ToList();
                        __builder.OpenElement(1243, "div");
                        __builder.AddAttribute(1244, "class", "pos-dlg pay");
                        __builder.OpenElement(1245, "div");
                        __builder.AddAttribute(1246, "class", "pos-dlg-title");
                        __builder.AddMarkupContent(1247, "Return · bill ");
                        __builder.AddContent(1248, rb.BillNo);
                        __builder.AddContent(1249, " ");
                        __builder.AddMarkupContent(1250, "<span class=\"pos-hint\">Up/Down choose item · type quantity + Enter (Enter alone = all of it) · <kbd>F6</kbd> everything · Del clear · mode <kbd>F2</kbd> cash <kbd>F3</kbd> UPI <kbd>F4</kbd> card <kbd>F5</kbd> account credit · <kbd>F10</kbd> confirm · Esc</span>");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1251, "\r\n                        ");
                        __builder.OpenElement(1252, "div");
                        __builder.AddAttribute(1253, "class", "pos-list");
                        for (var __i = 0; __i < lines.Count; __i++)
                        {
                            var l = lines[__i];
                            var idx = __i;
                            __builder.OpenElement(1254, "div");
                            __builder.AddAttribute(1255, "class", "pos-row " + (idx == _retSel ? "on" : ""));
                            __builder.AddAttribute(1256, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => {
                                _retSel = idx;
                                // A row click sets _retSel to that row, then calls TakeQty.
                                TakeQty();
                            }));
                            __builder.OpenElement(1257, "b");
                            __builder.AddContent(1258, l.LineNo);
                            __builder.CloseElement();
                            __builder.OpenElement(1259, "span");
                            __builder.AddContent(1260, l.Name);
                            __builder.AddMarkupContent(1261, " · sold ");
                            __builder.AddContent(1262, l.Quantity.ToString("0.###"));
                            // Earlier returns show in brackets, for example 'sold 5 (returned 2)'.
                            __builder.AddContent(1263, l.ReturnedQuantity > 0 ? $" (returned {l.ReturnedQuantity:0.###})" : "");
                            __builder.CloseElement();
                            __builder.AddMarkupContent(1264, "\r\n                                    ");
                            __builder.OpenElement(1265, "span");
                            __builder.AddAttribute(1266, "class", "r");
                            // _retQty is keyed by LineNo, not by list position, so a chosen
                            // quantity stays with its bill line. A line set to return 2 shows '←
                            // 2'.
                            __builder.AddContent(1267, _retQty.TryGetValue(l.LineNo, out var q) ? "← " + q.ToString("0.###") : "");
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1268, "\r\n                        ");
                        __builder.AddMarkupContent(1269, "<div class=\"pos-label\">Quantity for the highlighted item</div>\r\n                        ");
                        // The quantity box has no value binding; the text is only copied into
                        // _retQtyText.
                        __builder.OpenElement(1270, "input");
                        __builder.AddAttribute(1271, "id", "pos-retqty");
                        __builder.AddAttribute(1272, "class", "pos-input big");
                        __builder.AddAttribute(1273, "inputmode", "decimal");
                        __builder.AddAttribute(1274, "autocomplete", "off");
                        __builder.AddAttribute(1275, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _retQtyText = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1276, "\r\n                        ");
                        __builder.OpenElement(1277, "div");
                        __builder.AddAttribute(1278, "class", "pos-modes");
                        // Each refund mode comes with its function key. The Account mode's label,
                        // 'Keep as credit', marks the choice that pays nothing out.
                        foreach (var (mode, key, label) in new[] { ("Cash", "F2", "Refund cash"), ("UPI", "F3", "Refund UPI"), ("Card", "F4", "Refund card"), ("Account", "F5", "Keep as credit") })
                        {
                            __builder.OpenElement(1279, "button");
                            __builder.AddAttribute(1280, "class", "pos-mode " + (_retMode == mode ? "on" : ""));
                            __builder.AddAttribute(1281, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _retMode = mode));
                            __builder.OpenElement(1282, "kbd");
                            __builder.AddContent(1283, key);
                            __builder.CloseElement();
                            __builder.AddContent(1284, label);
                            __builder.CloseElement();
                        }
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1285, "\r\n                        ");
                        __builder.AddMarkupContent(1286, "<div class=\"pos-label\">Reason (optional)</div>\r\n                        ");
                        __builder.OpenElement(1287, "input");
                        __builder.AddAttribute(1288, "class", "pos-input");
                        __builder.AddAttribute(1289, "maxlength", "200");
                        __builder.AddAttribute(1290, "autocomplete", "off");
                        __builder.AddAttribute(1291, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _retReason = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        if (_retError != null)
                        {
                            __builder.OpenElement(1292, "div");
                            __builder.AddAttribute(1293, "class", "pos-error");
                            __builder.AddContent(1294, _retError);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1295, "div");
                        __builder.AddAttribute(1296, "class", "pos-actions");
                        __builder.OpenElement(1297, "button");
                        __builder.AddAttribute(1298, "class", "pos-btn");
                        __builder.AddAttribute(1299, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                        __builder.AddMarkupContent(1300, "Esc · Back");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1301, "\r\n                            ");
                        __builder.OpenElement(1302, "button");
                        __builder.AddAttribute(1303, "class", "pos-btn primary");
                        // Confirm is disabled while saving, and while no line has a quantity in
                        // _retQty.
                        __builder.AddAttribute(1304, "disabled", _busy || _retQty.Count == 0);
                        __builder.AddAttribute(1305, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F10")));
                        __builder.AddContent(1306, _busy ? "Saving…" : "F10 · Confirm return");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Void:
                    // The void dialog reuses _retBill, the same bill field the return dialog
                    // reads.
                    if (_retBill is { } vb)
                    {
                        __builder.OpenElement(1307, "div");
                        __builder.AddAttribute(1308, "class", "pos-dlg");
                        __builder.OpenElement(1309, "div");
                        __builder.AddAttribute(1310, "class", "pos-dlg-title");
                        __builder.AddContent(1311, "Void bill ");
                        __builder.AddContent(1312, vb.BillNo);
                        __builder.AddContent(1313, " ");
                        __builder.AddMarkupContent(1314, "<span class=\"pos-hint\">The whole bill is taken back, stock returns and money is refunded in the original modes · Enter · Esc</span>");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1315, "\r\n                    ");
                        __builder.OpenElement(1316, "div");
                        __builder.AddAttribute(1317, "class", "pos-big");
                        // The amount shown is what remains after earlier returns: a 1000 bill with
                        // 250 already returned shows 750.
                        __builder.AddContent(1318, M(vb.GrandTotal - vb.ReturnedAmount));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1319, "\r\n                    ");
                        __builder.AddMarkupContent(1320, "<div class=\"pos-label\">Reason (required)</div>\r\n                    ");
                        __builder.OpenElement(1321, "input");
                        __builder.AddAttribute(1322, "id", "pos-void");
                        __builder.AddAttribute(1323, "class", "pos-input big");
                        __builder.AddAttribute(1324, "maxlength", "200");
                        __builder.AddAttribute(1325, "autocomplete", "off");
                        // The void reason writes the same _retReason field as the return dialog's
                        // reason box.
                        __builder.AddAttribute(1326, "oninput", EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => {
                            _retReason = e.Value?.ToString() ?? string.Empty;
                        }));
                        __builder.CloseElement();
                        if (_retError != null)
                        {
                            __builder.OpenElement(1327, "div");
                            __builder.AddAttribute(1328, "class", "pos-error");
                            __builder.AddContent(1329, _retError);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1330, "div");
                        __builder.AddAttribute(1331, "class", "pos-actions");
                        __builder.OpenElement(1332, "button");
                        __builder.AddAttribute(1333, "class", "pos-btn");
                        __builder.AddAttribute(1334, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                        __builder.AddMarkupContent(1335, "Esc · Back");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1336, "\r\n                        ");
                        __builder.OpenElement(1337, "button");
                        __builder.AddAttribute(1338, "class", "pos-btn primary");
                        __builder.AddAttribute(1339, "disabled", _busy);
                        __builder.AddAttribute(1340, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddContent(1341, _busy ? "Saving…" : "Enter · Void bill");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.ReturnDone:
                    if (_retDone is { } rd)
                    {
                        __builder.OpenElement(1342, "div");
                        __builder.AddAttribute(1343, "class", "pos-dlg done");
                        __builder.OpenElement(1344, "div");
                        __builder.AddAttribute(1345, "class", "pos-dlg-title");
                        // The title depends on IsVoid, and ReturnNo follows in both cases.
                        __builder.AddContent(1346, rd.IsVoid ? "Bill voided" : "Return saved");
                        __builder.AddMarkupContent(1347, " · ");
                        __builder.AddContent(1348, rd.ReturnNo);
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1349, "\r\n                    ");
                        __builder.AddMarkupContent(1350, "<div class=\"pos-label\">Credit note</div>\r\n                    ");
                        __builder.OpenElement(1351, "div");
                        __builder.AddAttribute(1352, "class", "pos-big");
                        __builder.AddContent(1353, M(rd.Amount));
                        __builder.CloseElement();
                        // A refund above zero shows the amount to hand back and its split by mode.
                        // Otherwise the credit-on-account message shows.
                        if (rd.RefundAmount > 0)
                        {
                            __builder.AddMarkupContent(1354, "<div class=\"pos-label\">GIVE BACK TO THE CUSTOMER</div>\r\n                        ");
                            __builder.OpenElement(1355, "div");
                            __builder.AddAttribute(1356, "class", "pos-huge ok");
                            __builder.AddContent(1357, M(rd.RefundAmount));
                            __builder.CloseElement();
                            __builder.AddMarkupContent(1358, "\r\n                        ");
                            __builder.OpenElement(1359, "div");
                            __builder.AddAttribute(1360, "class", "pos-sub");
                            __builder.AddContent(1361, string.Join("  ·  ", rd.Refunds.Select(x => x.Mode + " " + M(x.Amount))));
                            __builder.CloseElement();
                        }
                        else
                        {
                            __builder.AddMarkupContent(1362, "<div class=\"pos-sub\">Nothing to refund - kept as credit on the customer's account.</div>");
                        }
                        if (_doneNote != null)
                        {
                            __builder.OpenElement(1363, "div");
                            __builder.AddAttribute(1364, "class", "pos-note");
                            __builder.AddContent(1365, _doneNote);
                            __builder.CloseElement();
                        }
                        __builder.OpenElement(1366, "div");
                        __builder.AddAttribute(1367, "class", "pos-actions");
                        __builder.OpenElement(1368, "button");
                        __builder.AddAttribute(1369, "class", "pos-btn");
                        __builder.AddAttribute(1370, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
                        __builder.AddMarkupContent(1371, "F9 · Print slip");
                        __builder.CloseElement();
                        __builder.AddMarkupContent(1372, "\r\n                        ");
                        __builder.OpenElement(1373, "button");
                        __builder.AddAttribute(1374, "class", "pos-btn primary");
                        __builder.AddAttribute(1375, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                        __builder.AddMarkupContent(1376, "Enter · Done");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    break;
                case Overlay.Confirm:
                    __builder.OpenElement(1377, "div");
                    __builder.AddAttribute(1378, "class", "pos-dlg small");
                    __builder.OpenElement(1379, "div");
                    __builder.AddAttribute(1380, "class", "pos-dlg-title");
                    // The confirm dialog shows only _confirmText. Enter and Esc carry the yes and
                    // no answers through Press.
                    __builder.AddContent(1381, _confirmText);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1382, "\r\n                    ");
                    __builder.OpenElement(1383, "div");
                    __builder.AddAttribute(1384, "class", "pos-actions");
                    __builder.OpenElement(1385, "button");
                    __builder.AddAttribute(1386, "class", "pos-btn");
                    __builder.AddAttribute(1387, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(1388, "Esc · No");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1389, "\r\n                        ");
                    __builder.OpenElement(1390, "button");
                    __builder.AddAttribute(1391, "class", "pos-btn primary");
                    __builder.AddAttribute(1392, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(1393, "Enter · Yes");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Settings:
                    __builder.OpenElement(1394, "div");
                    __builder.AddAttribute(1395, "class", "pos-dlg");
                    __builder.AddMarkupContent(1396, "<div class=\"pos-dlg-title\">Receipt printer <span class=\"pos-hint\">Tab between fields · F9 test print · Enter save · Esc cancel</span></div>");
                    // The note appears when ReceiptPrintService.ThermalSupported is false.
                    if (!ReceiptPrintService.ThermalSupported)
                    {
                        __builder.AddMarkupContent(1397, "<div class=\"pos-note\">Thermal printing works in the Windows and Android apps. Here the A4 PDF is used.</div>");
                    }
                    __builder.OpenElement(1398, "div");
                    __builder.AddAttribute(1399, "class", "pos-label");
                    __builder.AddContent(1400, "Printer (");
                    // PrinterKind is shown in brackets beside the label.
                    __builder.AddContent(1401, ReceiptPrintService.PrinterKind);
                    __builder.AddContent(1402, ")");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1403, "\r\n                    ");
                    __builder.OpenElement(1404, "select");
                    __builder.AddAttribute(1405, "class", "pos-input");
                    // The printer select is bound two-way to _setPrinter. The blank first option
                    // stands for no thermal printer.
                    __builder.AddAttribute(1406, "value", BindConverter.FormatValue(_setPrinter));
                    __builder.AddAttribute(1407, "onchange", EventCallback.Factory.CreateBinder(this, __value => _setPrinter = __value, _setPrinter));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.OpenElement(1408, "option");
                    __builder.AddAttribute(1409, "value");
                    __builder.AddMarkupContent(1410, "— none (use A4 PDF) —");
                    __builder.CloseElement();
                    foreach (var p in _printers)
                    {
                        __builder.OpenElement(1411, "option");
                        __builder.AddAttribute(1412, "value", p);
                        __builder.AddContent(1413, p);
                        __builder.CloseElement();
                    }
                    // Keeps a saved printer that is missing from _printers as an extra option, so
                    // the select can still show it. With _setPrinter 'Front' and a list holding
                    // only 'Back', the options are none, Back, Front. An empty _setPrinter adds
                    // nothing.
                    if (_setPrinter.Length > 0 && !_printers.Contains(_setPrinter))
                    {
                        __builder.OpenElement(1414, "option");
                        __builder.AddAttribute(1415, "value", _setPrinter);
                        __builder.AddContent(1416, _setPrinter);
                        __builder.CloseElement();
                    }
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1417, "\r\n                    ");
                    __builder.AddMarkupContent(1418, "<div class=\"pos-label\">Paper width</div>\r\n                    ");
                    __builder.OpenElement(1419, "select");
                    __builder.AddAttribute(1420, "class", "pos-input");
                    __builder.AddAttribute(1421, "value", BindConverter.FormatValue(_setPaper));
                    // The paper width is bound as the string '80' or '58'; the labels give 48 and
                    // 32 characters per line.
                    __builder.AddAttribute(1422, "onchange", EventCallback.Factory.CreateBinder(this, __value => _setPaper = __value, _setPaper));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.OpenElement(1423, "option");
                    __builder.AddAttribute(1424, "value", "80");
                    __builder.AddContent(1425, "80 mm (48 characters)");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1426, "\r\n                        ");
                    __builder.OpenElement(1427, "option");
                    __builder.AddAttribute(1428, "value", "58");
                    __builder.AddContent(1429, "58 mm (32 characters)");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1430, "\r\n                    ");
                    __builder.OpenElement(1431, "label");
                    __builder.AddAttribute(1432, "class", "pos-check");
                    __builder.OpenElement(1433, "input");
                    __builder.AddAttribute(1434, "type", "checkbox");
                    __builder.AddAttribute(1435, "checked", BindConverter.FormatValue(_setAuto));
                    // The checkbox binders write booleans straight into _setAuto, _setDrawer and
                    // _setPdf on each change.
                    __builder.AddAttribute(1436, "onchange", EventCallback.Factory.CreateBinder(this, __value => _setAuto = __value, _setAuto));
                    __builder.SetUpdatesAttributeName("checked");
                    __builder.CloseElement();
                    __builder.AddContent(1437, " Print the receipt automatically when a bill is saved");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1438, "\r\n                    ");
                    __builder.OpenElement(1439, "label");
                    __builder.AddAttribute(1440, "class", "pos-check");
                    __builder.OpenElement(1441, "input");
                    __builder.AddAttribute(1442, "type", "checkbox");
                    __builder.AddAttribute(1443, "checked", BindConverter.FormatValue(_setDrawer));
                    __builder.AddAttribute(1444, "onchange", EventCallback.Factory.CreateBinder(this, __value => _setDrawer = __value, _setDrawer));
                    __builder.SetUpdatesAttributeName("checked");
                    __builder.CloseElement();
                    __builder.AddContent(1445, " Open the cash drawer for bills with a cash payment");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1446, "\r\n                    ");
                    __builder.OpenElement(1447, "label");
                    __builder.AddAttribute(1448, "class", "pos-check");
                    __builder.OpenElement(1449, "input");
                    __builder.AddAttribute(1450, "type", "checkbox");
                    __builder.AddAttribute(1451, "checked", BindConverter.FormatValue(_setPdf));
                    __builder.AddAttribute(1452, "onchange", EventCallback.Factory.CreateBinder(this, __value => _setPdf = __value, _setPdf));
                    __builder.SetUpdatesAttributeName("checked");
                    __builder.CloseElement();
                    __builder.AddContent(1453, " Fall back to the A4 PDF when the thermal printer is missing or fails");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1454, "\r\n                    ");
                    __builder.AddMarkupContent(1455, "<div class=\"pos-label\">Receipt footer</div>\r\n                    ");
                    __builder.OpenElement(1456, "input");
                    __builder.AddAttribute(1457, "class", "pos-input");
                    __builder.AddAttribute(1458, "maxlength", "80");
                    __builder.AddAttribute(1459, "value", BindConverter.FormatValue(_setFooter));
                    // The footer pairs oninput with the binder, so _setFooter updates on every
                    // keystroke rather than when focus leaves. The box holds up to 80 characters.
                    __builder.AddAttribute(1460, "oninput", EventCallback.Factory.CreateBinder(this, __value => _setFooter = __value, _setFooter));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                    // The settings note shows only while _setNote is non-null.
                    if (_setNote != null)
                    {
                        __builder.OpenElement(1461, "div");
                        __builder.AddAttribute(1462, "class", "pos-note");
                        __builder.AddContent(1463, _setNote);
                        __builder.CloseElement();
                    }
                    __builder.OpenElement(1464, "div");
                    __builder.AddAttribute(1465, "class", "pos-actions");
                    __builder.OpenElement(1466, "button");
                    __builder.AddAttribute(1467, "class", "pos-btn");
                    __builder.AddAttribute(1468, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Escape")));
                    __builder.AddMarkupContent(1469, "Esc · Cancel");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1470, "\r\n                        ");
                    __builder.OpenElement(1471, "button");
                    __builder.AddAttribute(1472, "class", "pos-btn");
                    __builder.AddAttribute(1473, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("F9")));
                    __builder.AddMarkupContent(1474, "F9 · Test print");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(1475, "\r\n                        ");
                    __builder.OpenElement(1476, "button");
                    __builder.AddAttribute(1477, "class", "pos-btn primary");
                    __builder.AddAttribute(1478, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Press("Enter")));
                    __builder.AddMarkupContent(1479, "Enter · Save");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.CloseElement();
                    break;
                case Overlay.Help:
                    // The help text is static markup. It also lists keys that no on-screen button
                    // offers, such as F11 and Shift+F9.
                    __builder.AddMarkupContent(1480, "<div class=\"pos-dlg\"><div class=\"pos-dlg-title\">Keyboard <span class=\"pos-hint\">Esc to close</span></div>\r\n                    <div class=\"pos-help\"><div><kbd>Enter</kbd> add item (scanner sends barcode + Enter) · on an empty box = payment</div>\r\n                        <div><kbd>3*</kbd> then item, or <kbd>3*barcode</kbd> sets the quantity · <kbd>=5</kbd> sets the selected line</div>\r\n                        <div><kbd>↑</kbd><kbd>↓</kbd> pick a search result, or move the selected line</div>\r\n                        <div><kbd>@95</kbd> change the rate of the selected line · <kbd>Ins</kbd> new item (or new customer in the customer box)</div>\r\n                        <div><kbd>Del</kbd> remove the selected line · <kbd>Ctrl+Z</kbd> undo the last item</div>\r\n                        <div><kbd>F2</kbd> new bill · <kbd>F3</kbd> hold the bill / resume a held one</div>\r\n                        <div><kbd>F4</kbd> customer by mobile number (default walk-in) · <kbd>F6</kbd> discount</div>\r\n                        <div><kbd>F7</kbd> recent bills (reprint any) · <kbd>F9</kbd> print last bill · <kbd>Shift+F9</kbd> A4 PDF</div>\r\n                        <div><kbd>F8</kbd> payment: <kbd>C</kbd> cash <kbd>U</kbd> UPI <kbd>D</kbd> card <kbd>R</kbd> credit, amount, <kbd>Enter</kbd>, then <kbd>F10</kbd> complete</div>\r\n                        <div><kbd>F5</kbd> printer settings · <kbd>F11</kbd> open cash drawer · <kbd>F12</kbd> end shift · <kbd>Esc</kbd> cancel / back</div></div></div>");
                    break;
            }
            // Closes the scrim opened before the switch. Each case closes its own elements first,
            // so this close matches the scrim.
            __builder.CloseElement();
        }

        #nullable restore
    }
}
