/*
 * Draws the subscription page as up to three cards inside one grid: licence status with a sign-in
 * form, a renewal card that appears only when a licence exists, and an app version card. Each
 * button is disabled while _busy is set and calls one of the page's action methods, so the page
 * draws again with updated fields after each action. The renewal card chooses one of four views
 * from _renewal: a See prices button before it is loaded, a notice for an order being checked, a
 * payment-due block with payee details and a reference field, or the price list with a coupon
 * field. The integer passed with each builder call marks a fixed position in the tree, and the
 * renderer uses it to match old and new output when it diffs. It stays the same inside loops and
 * on every branch.
 */
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

public partial class Subscription
{
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        // Status is read once per render. When lic is null, the licence detail rows are left out,
        // the sign-in form is shown and the renewal card is skipped.
        var status = Licence.Status;
        var lic = status.Licence;
        // This outer grid div holds all cards and is closed by the very last CloseElement.
        __builder.OpenElement(0, "div");
        __builder.AddAttribute(1, "class", "grid2");
        __builder.OpenElement(2, "section");
        __builder.AddAttribute(3, "class", "card");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "card-head");
        __builder.OpenElement(6, "span");
        // The dot and the badge are green only while Licence.CanWrite is true. A licence that
        // exists but cannot write shows bad next to its State text.
        __builder.AddAttribute(7, "class", "dot " + (Licence.CanWrite ? "good" : "bad"));
        __builder.OpenComponent<Icon>(8);
        __builder.AddComponentParameter(9, "Name", "shield");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(10, "<h3>Licence</h3>\n            ");
        __builder.OpenElement(11, "span");
        __builder.AddAttribute(12, "class", "right badge " + (Licence.CanWrite ? "good" : "bad"));
        __builder.AddContent(13, status.State);
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(14, "\n        ");
        __builder.OpenElement(15, "p");
        // Status.Message is shown whether or not a licence is present.
        __builder.AddContent(16, status.Message);
        __builder.CloseElement();
        // The detail rows and the Release and Refresh buttons are drawn only when status carries a
        // licence.
        if (lic != null)
        {
            __builder.OpenElement(17, "div");
            __builder.AddAttribute(18, "class", "list-row");
            __builder.AddMarkupContent(19, "<span class=\"grow muted\">Plan</span>");
            __builder.OpenElement(20, "b");
            __builder.AddContent(21, lic.Plan);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(22, "\n            ");
            __builder.OpenElement(23, "div");
            __builder.AddAttribute(24, "class", "list-row");
            __builder.AddMarkupContent(25, "<span class=\"grow muted\">Business</span>");
            __builder.OpenElement(26, "b");
            __builder.AddContent(27, lic.Business.Name);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(28, "\n            ");
            __builder.OpenElement(29, "div");
            __builder.AddAttribute(30, "class", "list-row");
            __builder.AddMarkupContent(31, "<span class=\"grow muted\">Account</span>");
            __builder.OpenElement(32, "b");
            __builder.AddContent(33, lic.Email);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(34, "\n            ");
            __builder.OpenElement(35, "div");
            __builder.AddAttribute(36, "class", "list-row");
            __builder.AddMarkupContent(37, "<span class=\"grow muted\">Valid until</span>");
            __builder.OpenElement(38, "b");
            // ValidTo is shifted to local time before formatting, as a two-digit day, a short
            // month name and a four-digit year.
            __builder.AddContent(39, lic.ValidTo.ToLocalTime().ToString("dd MMM yyyy"));
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(40, "\n            ");
            __builder.OpenElement(41, "div");
            __builder.AddAttribute(42, "class", "list-row");
            __builder.AddMarkupContent(43, "<span class=\"grow muted\">This PC</span>");
            __builder.OpenElement(44, "b");
            // DeviceName is read from ActivationClient itself, not from the licence, so it names
            // the machine running the page.
            __builder.AddContent(45, ActivationClient.DeviceName);
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(46, "\n            ");
            __builder.OpenElement(47, "div");
            __builder.AddAttribute(48, "class", "row end");
            __builder.OpenElement(49, "button");
            __builder.AddAttribute(50, "type", "button");
            __builder.AddAttribute(51, "class", "btn danger");
            __builder.AddAttribute(52, "disabled", _busy);
            // Release works in two steps: the first press only flips _confirm, which switches the
            // label below to the confirmation text.
            __builder.AddAttribute(53, "onclick", EventCallback.Factory.Create(this, Release));
            __builder.AddContent(54, _confirm ? "Confirm: release this PC" : "Move to another PC");
            __builder.CloseElement();
            __builder.AddMarkupContent(55, "\n                ");
            __builder.OpenElement(56, "button");
            __builder.AddAttribute(57, "type", "button");
            __builder.AddAttribute(58, "class", "btn primary");
            __builder.AddAttribute(59, "disabled", _busy);
            __builder.AddAttribute(60, "onclick", EventCallback.Factory.Create(this, Refresh));
            __builder.OpenComponent<Icon>(61);
            __builder.AddComponentParameter(62, "Name", "refresh");
            __builder.CloseComponent();
            __builder.AddContent(63, "Refresh now");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.AddMarkupContent(64, "<p class=\"small muted\">Sign in to activate this PC with your subscription.</p>");
        }
        // The sign-in form appears when there is no licence and also when a licence exists but
        // does not allow writing. That lets the user sign in again over a licence that cannot
        // write.
        if (lic == null || !Licence.CanWrite)
        {
            __builder.OpenElement(65, "label");
            __builder.AddContent(66, "Email");
            __builder.OpenElement(67, "input");
            __builder.AddAttribute(68, "type", "email");
            __builder.AddAttribute(69, "value", BindConverter.FormatValue(_email));
            // The binder writes _email on the change event, when the field is committed, not on
            // each keystroke.
            __builder.AddAttribute(70, "onchange", EventCallback.Factory.CreateBinder(this, __value => _email = __value, _email));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(71, "\n            ");
            __builder.OpenElement(72, "label");
            __builder.AddContent(73, "Password");
            __builder.OpenElement(74, "input");
            __builder.AddAttribute(75, "type", "password");
            __builder.AddAttribute(76, "value", BindConverter.FormatValue(_password));
            // The binder writes _password the same way. Run empties _password after every action,
            // so the field is blank again after any button on the page.
            __builder.AddAttribute(77, "onchange", EventCallback.Factory.CreateBinder(this, __value => _password = __value, _password));
            __builder.SetUpdatesAttributeName("value");
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(78, "\n            ");
            __builder.OpenElement(79, "div");
            __builder.AddAttribute(80, "class", "row end");
            __builder.OpenElement(81, "button");
            __builder.AddAttribute(82, "type", "button");
            __builder.AddAttribute(83, "class", "btn primary");
            __builder.AddAttribute(84, "disabled", _busy);
            __builder.AddAttribute(85, "onclick", EventCallback.Factory.Create(this, Activate));
            __builder.AddContent(86, "Sign in and activate");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // Closes the licence section, so the renewal card that follows is a sibling in the grid.
        __builder.CloseElement();
        // Renewing needs an existing licence, so without one the page goes straight to the version
        // card.
        if (lic != null)
        {
            __builder.OpenElement(87, "section");
            __builder.AddAttribute(88, "class", "card");
            __builder.OpenElement(89, "div");
            __builder.AddAttribute(90, "class", "card-head");
            __builder.OpenElement(91, "span");
            // The renewal dot carries the warn class only when the licence cannot write.
            __builder.AddAttribute(92, "class", "dot " + (Licence.CanWrite ? "" : "warn"));
            __builder.OpenComponent<Icon>(93);
            __builder.AddComponentParameter(94, "Name", "rupee");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.AddMarkupContent(95, "<h3>Renew</h3>");
            __builder.CloseElement();
            // _renewal stays null until LoadRenewal succeeds. If loading fails, Run reports the
            // error and this See prices view remains.
            if (_renewal == null)
            {
                __builder.AddMarkupContent(96, "<p class=\"muted\">Renew from here. Your new period starts when the current one ends, or today if it has already ended.</p>\n                ");
                __builder.OpenElement(97, "div");
                __builder.AddAttribute(98, "class", "row end");
                __builder.OpenElement(99, "button");
                __builder.AddAttribute(100, "type", "button");
                __builder.AddAttribute(101, "class", "btn primary");
                __builder.AddAttribute(102, "disabled", _busy);
                __builder.AddAttribute(103, "onclick", EventCallback.Factory.Create(this, LoadRenewal));
                __builder.AddContent(104, "See prices");
                __builder.CloseElement();
                __builder.CloseElement();
            }
            else
            {
                var open = _renewal.Open;
                // This pattern matches only a non-null open order whose Status is exactly
                // PendingApproval. It must come before the general non-null case below, which
                // would otherwise take this order too.
                if (open is { Status: "PendingApproval" })
                {
                    __builder.OpenElement(105, "p");
                    __builder.AddMarkupContent(106, "<span class=\"badge warn\">Being checked</span> Order ");
                    __builder.OpenElement(107, "b");
                    __builder.AddContent(108, open.OrderNo);
                    __builder.CloseElement();
                    __builder.AddMarkupContent(109, ", ₹ ");
                    // N2 prints Payable with group separators and two decimals in the current
                    // culture, so 1180 shows as 1,180.00.
                    __builder.AddContent(110, open.Payable.ToString("N2"));
                    __builder.AddContent(111, ".");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(112, "\n                ");
                    __builder.AddMarkupContent(113, "<p class=\"small muted\">We have your payment reference. After it is confirmed, press Check now.</p>\n                ");
                    __builder.OpenElement(114, "div");
                    __builder.AddAttribute(115, "class", "row end");
                    __builder.OpenElement(116, "button");
                    __builder.AddAttribute(117, "type", "button");
                    __builder.AddAttribute(118, "class", "btn primary");
                    __builder.AddAttribute(119, "disabled", _busy);
                    __builder.AddAttribute(120, "onclick", EventCallback.Factory.Create(this, CheckPayment));
                    __builder.OpenComponent<Icon>(121);
                    __builder.AddComponentParameter(122, "Name", "refresh");
                    __builder.CloseComponent();
                    __builder.AddContent(123, "Check now");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else if (open is { } order)
                {
                    __builder.OpenElement(124, "p");
                    __builder.AddMarkupContent(125, "<span class=\"badge warn\">Payment due</span> Order ");
                    __builder.OpenElement(126, "b");
                    __builder.AddContent(127, order.OrderNo);
                    __builder.CloseElement();
                    __builder.AddContent(128, ": pay ");
                    __builder.OpenElement(129, "b");
                    __builder.AddMarkupContent(130, "₹ ");
                    __builder.AddContent(131, order.Payable.ToString("N2"));
                    __builder.CloseElement();
                    __builder.AddContent(132, ".");
                    __builder.CloseElement();
                    // Payee details come from _renewal.PayTo. When it is null, only the contact
                    // warning is shown, but the reference field and buttons still appear.
                    if (_renewal.PayTo is { } pay)
                    {
                        __builder.OpenElement(133, "div");
                        __builder.AddAttribute(134, "class", "list-row");
                        __builder.AddMarkupContent(135, "<span class=\"grow muted\">Pay to</span>");
                        __builder.OpenElement(136, "b");
                        __builder.AddContent(137, pay.PayeeName);
                        __builder.CloseElement();
                        __builder.CloseElement();
                        // Each optional row is shown only when its value is not null, empty or
                        // whitespace. The bank row checks AccountNumber alone and prints BankName
                        // and Ifsc as they are.
                        if (!string.IsNullOrWhiteSpace(pay.UpiId))
                        {
                            __builder.OpenElement(138, "div");
                            __builder.AddAttribute(139, "class", "list-row");
                            __builder.AddMarkupContent(140, "<span class=\"grow muted\">UPI</span>");
                            __builder.OpenElement(141, "b");
                            __builder.AddContent(142, pay.UpiId);
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrWhiteSpace(pay.AccountNumber))
                        {
                            __builder.OpenElement(143, "div");
                            __builder.AddAttribute(144, "class", "list-row");
                            __builder.AddMarkupContent(145, "<span class=\"grow muted\">Bank</span>");
                            __builder.OpenElement(146, "b");
                            __builder.AddContent(147, pay.BankName);
                            __builder.AddContent(148, " ");
                            __builder.AddContent(149, pay.AccountNumber);
                            __builder.AddMarkupContent(150, " · ");
                            __builder.AddContent(151, pay.Ifsc);
                            __builder.CloseElement();
                            __builder.CloseElement();
                        }
                        if (!string.IsNullOrWhiteSpace(pay.Note))
                        {
                            __builder.OpenElement(152, "p");
                            __builder.AddAttribute(153, "class", "small muted");
                            __builder.AddContent(154, pay.Note);
                            __builder.CloseElement();
                        }
                    }
                    else
                    {
                        __builder.AddMarkupContent(155, "<p class=\"small warn-text\">Payment details are not set up yet. Please contact us with the order number.</p>");
                    }
                    __builder.OpenElement(156, "label");
                    __builder.AddContent(157, "Reference number of your payment");
                    __builder.OpenElement(158, "input");
                    __builder.AddAttribute(159, "value", BindConverter.FormatValue(_reference));
                    __builder.AddAttribute(160, "onchange", EventCallback.Factory.CreateBinder(this, __value => _reference = __value, _reference));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    __builder.AddMarkupContent(161, "\n                ");
                    __builder.OpenElement(162, "div");
                    __builder.AddAttribute(163, "class", "row end");
                    __builder.OpenElement(164, "button");
                    __builder.AddAttribute(165, "type", "button");
                    __builder.AddAttribute(166, "class", "btn");
                    __builder.AddAttribute(167, "disabled", _busy);
                    // Here CheckPayment is an ordinary button next to the primary Send reference,
                    // unlike the pending view where it is the main action.
                    __builder.AddAttribute(168, "onclick", EventCallback.Factory.Create(this, CheckPayment));
                    __builder.AddContent(169, "Check now");
                    __builder.CloseElement();
                    __builder.AddMarkupContent(170, "\n                    ");
                    __builder.OpenElement(171, "button");
                    __builder.AddAttribute(172, "type", "button");
                    __builder.AddAttribute(173, "class", "btn primary");
                    __builder.AddAttribute(174, "disabled", _busy);
                    // The lambda captures order, so the reference goes to this order's OrderId.
                    // SendReference then clears _reference and reloads _renewal, which will show
                    // the pending view if the order status has moved on.
                    __builder.AddAttribute(175, "onclick", EventCallback.Factory.Create(this, () => SendReference(order.OrderId)));
                    __builder.AddContent(176, "Send reference");
                    __builder.CloseElement();
                    __builder.CloseElement();
                }
                else
                {
                    // With no open order the card shows the plan, the current period and a price
                    // list to order from.
                    __builder.OpenElement(177, "p");
                    __builder.AddAttribute(178, "class", "muted");
                    __builder.AddContent(179, _renewal.Plan);
                    // CurrentEndUtc is compared with DateTime.UtcNow to choose between ended and
                    // ends. A null end date leaves only the plan name.
                    __builder.AddContent(180, _renewal.CurrentEndUtc is { } i
                        ? $" · current period {(i < DateTime.UtcNow ? "ended" : "ends")} {i.ToLocalTime():dd MMM yyyy}"
                        : "");
                    __builder.CloseElement();
                    // Renewed adds a notice but does not hide the prices, so another renewal can
                    // still be ordered.
                    if (_renewal.Renewed)
                    {
                        __builder.AddMarkupContent(181, "<p><span class=\"badge good\">Already renewed</span> The next period follows this one.</p>");
                    }
                    __builder.OpenElement(182, "label");
                    __builder.AddContent(183, "Coupon (optional)");
                    __builder.OpenElement(184, "input");
                    __builder.AddAttribute(185, "value", BindConverter.FormatValue(_coupon));
                    // _coupon is read by Renew when an order is placed and is not cleared
                    // afterwards, so the same coupon applies to later renewals too.
                    __builder.AddAttribute(186, "onchange", EventCallback.Factory.CreateBinder(this, __value => _coupon = __value, _coupon));
                    __builder.SetUpdatesAttributeName("value");
                    __builder.CloseElement();
                    __builder.CloseElement();
                    // Each price gets its own row and Renew button. The foreach variable is fresh
                    // on every pass, so each button's lambda renews its own PriceId.
                    foreach (var price in _renewal.Prices)
                    {
                        __builder.OpenElement(187, "div");
                        __builder.AddAttribute(188, "class", "list-row");
                        __builder.OpenElement(189, "div");
                        __builder.AddAttribute(190, "class", "grow");
                        __builder.OpenElement(191, "b");
                        // The term is the value, a space, the lowercased unit and an s when
                        // TermValue is above 1: 3 with MONTH gives 3 months, and 1 gives 1 month.
                        __builder.AddContent(192, price.TermValue);
                        __builder.AddContent(193, " ");
                        __builder.AddContent(194, price.TermUnit.ToLowerInvariant());
                        __builder.AddContent(195, price.TermValue > 1 ? "s" : "");
                        __builder.CloseElement();
                        __builder.OpenElement(196, "div");
                        __builder.AddAttribute(197, "class", "small muted");
                        __builder.AddMarkupContent(198, "₹ ");
                        // Amount uses N0, with no decimals. TaxPercent uses 0.#, so 18 shows as 18
                        // and 12.5 as 12.5. Total is shown as given, with two decimals.
                        __builder.AddContent(199, price.Amount.ToString("N0"));
                        __builder.AddContent(200, " + GST ");
                        __builder.AddContent(201, price.TaxPercent.ToString("0.#"));
                        __builder.AddContent(202, "%");
                        __builder.CloseElement();
                        __builder.CloseElement();
                        __builder.AddMarkupContent(203, "\n                        ");
                        __builder.OpenElement(204, "b");
                        __builder.AddMarkupContent(205, "₹ ");
                        __builder.AddContent(206, price.Total.ToString("N2"));
                        __builder.CloseElement();
                        __builder.AddMarkupContent(207, "\n                        ");
                        __builder.OpenElement(208, "button");
                        __builder.AddAttribute(209, "type", "button");
                        __builder.AddAttribute(210, "class", "btn primary sm");
                        __builder.AddAttribute(211, "disabled", _busy);
                        __builder.AddAttribute(212, "onclick", EventCallback.Factory.Create(this, () => Renew(price.PriceId)));
                        __builder.AddContent(213, "Renew");
                        __builder.CloseElement();
                        __builder.CloseElement();
                    }
                    // An empty Prices list draws no rows, so this warning is the only thing below
                    // the coupon field.
                    if (_renewal.Prices.Count == 0)
                    {
                        __builder.AddMarkupContent(214, "<p class=\"small warn-text\">No price is available. Please contact us.</p>");
                    }
                }
            }
            __builder.CloseElement();
        }
        // The version card is drawn whether or not a licence exists.
        __builder.OpenElement(215, "section");
        __builder.AddAttribute(216, "class", "card");
        __builder.OpenElement(217, "div");
        __builder.AddAttribute(218, "class", "card-head");
        __builder.OpenElement(219, "span");
        __builder.AddAttribute(220, "class", "dot");
        __builder.OpenComponent<Icon>(221);
        __builder.AddComponentParameter(222, "Name", "download");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(223, "<h3>App version</h3>");
        __builder.OpenElement(224, "span");
        __builder.AddAttribute(225, "class", "right badge");
        __builder.AddContent(226, "v");
        __builder.AddContent(227, AppPlatform.Version);
        __builder.CloseElement();
        __builder.CloseElement();
        // Available is read once. When it is null, the card offers Check for update instead of the
        // install button.
        var available = Updates.Available;
        if (available != null)
        {
            __builder.OpenElement(228, "p");
            __builder.AddContent(229, "Version ");
            __builder.OpenElement(230, "b");
            __builder.AddContent(231, available.Version);
            __builder.CloseElement();
            __builder.AddContent(232, " is available (");
            // SizeBytes divided by 1048576 (1024 × 1024) gives mebibytes with at most one decimal:
            // 5767168 bytes shows as 5.5 MB.
            __builder.AddContent(233, ((double)available.SizeBytes / 1048576.0).ToString("0.#"));
            __builder.AddContent(234, " MB).");
            __builder.CloseElement();
            __builder.AddMarkupContent(235, "\n            ");
            __builder.OpenElement(236, "ul");
            // A null Notes list falls back to an empty collection, so the list element is still
            // drawn, with no items.
            foreach (var note in available.Notes ?? [])
            {
                __builder.OpenElement(237, "li");
                __builder.AddContent(238, note);
                __builder.CloseElement();
            }
            __builder.CloseElement();
            __builder.AddMarkupContent(239, "\n            ");
            __builder.AddMarkupContent(240, "<p class=\"small muted\">A safety copy is taken first. If the new version does not start, the old one comes back by itself.</p>\n            ");
            __builder.OpenElement(241, "div");
            __builder.AddAttribute(242, "class", "row end");
            __builder.OpenElement(243, "button");
            __builder.AddAttribute(244, "type", "button");
            __builder.AddAttribute(245, "class", "btn primary");
            __builder.AddAttribute(246, "disabled", _busy);
            // Install passes Updates to AppPlatform.InstallUpdateAsync through Run, so any failure
            // becomes a message rather than an exception.
            __builder.AddAttribute(247, "onclick", EventCallback.Factory.Create(this, Install));
            __builder.AddContent(248, "Update and restart");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        else
        {
            __builder.AddMarkupContent(249, "<p class=\"muted\">You have the latest version known to this PC.</p>\n            ");
            __builder.OpenElement(250, "div");
            __builder.AddAttribute(251, "class", "row end");
            __builder.OpenElement(252, "button");
            __builder.AddAttribute(253, "type", "button");
            __builder.AddAttribute(254, "class", "btn");
            __builder.AddAttribute(255, "disabled", _busy);
            // Check compares against AppPlatform.Version and shows a message only when no update
            // is found.
            __builder.AddAttribute(256, "onclick", EventCallback.Factory.Create(this, Check));
            __builder.AddContent(257, "Check for update");
            __builder.CloseElement();
            __builder.CloseElement();
        }
        // Closes the version section, and the next CloseElement closes the outer grid div opened
        // first.
        __builder.CloseElement();
        __builder.CloseElement();
    }
}
