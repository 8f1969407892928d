/*
 * A Blazor page that builds a request for quotation (RFQ) from an optional title, a need-by date,
 * a list of product lines and a list of vendors, then posts it to the quotation service.
 * BuildRenderTree draws everything from the private fields, and the event handlers change those
 * fields, after which Blazor renders the page again. The "Add an item" sheet works as a draft:
 * OpenAdd resets the draft fields and opens the sheet, and AddItem merges the draft into _items.
 * Each vendor pick comes in through two LookupField callbacks: OnVendorItem records the vendor's
 * name and OnVendorPickedAsync adds the chip. SaveAsync checks that neither list is empty, sends
 * the request, and on success shows a toast and replaces the page with the new RFQ.
 */
#pragma warning disable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Rfq;

/// <summary>
/// Makes the page reachable at /rfq/new; the page takes no route parameters and always starts from
/// an empty form.
/// </summary>
[Microsoft.AspNetCore.Components.Route("/rfq/new")]
public class RfqNew : Microsoft.AspNetCore.Components.ComponentBase
{
    #nullable restore
    /// <summary>
    /// Bound to the title input; stays null if the user never types, and is sent as the request's
    /// Title as is.
    /// </summary>
    private string? _title;
    /// <summary>
    /// When non-null, a warning banner is shown above the Create button; SaveAsync clears it at the
    /// start of each attempt.
    /// </summary>
    private string? _error;
    /// <summary>
    /// Display name reported by the product lookup in the sheet; AddItem falls back to "Product
    /// {id}" when it is null.
    /// </summary>
    private string? _prodName;
    /// <summary>
    /// Most recent vendor name reported by OnVendorItem and read by OnVendorPickedAsync. It is not
    /// reset after use, so it holds whichever name arrived last.
    /// </summary>
    private string? _vendorName;
    /// <summary>
    /// Drives the sheet's Open parameter in both directions, so closing the sheet from its own UI
    /// also sets this to false.
    /// </summary>
    private bool _addOpen;
    /// <summary>
    /// True only while SaveAsync awaits the API; it disables the Create button and shows a spinner
    /// inside it.
    /// </summary>
    private bool _busy;
    /// <summary>
    /// Product id chosen in the sheet; the Add button and AddItem both treat null or non-positive
    /// as "nothing chosen".
    /// </summary>
    private int? _prodId;
    /// <summary>
    /// Value shown by the vendor lookup; OnVendorPickedAsync sets it back to null after every pick
    /// so the field is empty for the next vendor.
    /// </summary>
    private int? _pickVendor;
    /// <summary>
    /// Optional target rate of the draft item; NumN turns zero, negative or unreadable input into
    /// null.
    /// </summary>
    private decimal? _target;

    /// <summary>
    /// The numeric first argument of each builder call is a sequence number Blazor uses to match
    /// output between renders; each number must stay fixed for its position in this method.
    /// </summary>
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Microsoft.AspNetCore.Components.Web.PageTitle>(0);
        __builder.AddAttribute(1, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.AddContent(2, "New RFQ");
        }
        ));
        __builder.CloseComponent();
        __builder.AddMarkupContent(3, "\n\n");
        __builder.OpenElement(4, "div");
        __builder.AddAttribute(5, "class", "page");
        __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.PageHeader>(6);
        __builder.AddComponentParameter(7, "Title", "New RFQ");
        __builder.AddComponentParameter(8, "Subtitle", "What do you need, and who to ask");
        __builder.AddComponentParameter(9, "BackHref", "/rfqs");
        __builder.CloseComponent();
        __builder.AddMarkupContent(10, "\n\n    ");
        __builder.OpenElement(11, "div");
        __builder.AddAttribute(12, "class", "card pad");
        __builder.OpenElement(13, "div");
        __builder.AddAttribute(14, "class", "field");
        __builder.AddMarkupContent(15, "<label>Title <span class=\"muted\">(optional)</span></label>");
        __builder.OpenElement(16, "input");
        __builder.AddAttribute(17, "class", "input");
        __builder.AddAttribute(18, "placeholder", "e.g. Monthly stock refill");
        // The title uses a value/onchange binding, so _title is updated on the change event (when
        // the field is committed), not on each keystroke.
        __builder.AddAttribute(19, "value", Microsoft.AspNetCore.Components.BindConverter.FormatValue(
#nullable restore
#line 15 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                       _title

#line default
#line hidden
#nullable disable
        ));
        __builder.AddAttribute(20, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.CreateBinder(this, __value => _title = __value, _title));
        // Tells the renderer that the "value" attribute is kept in sync by the binding above, so a
        // re-render does not overwrite what the user is typing.
        __builder.SetUpdatesAttributeName("value");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(21, "\n        ");
        __builder.OpenElement(22, "div");
        __builder.AddAttribute(23, "class", "field");
        __builder.AddMarkupContent(24, "<label>Need by</label>");
        __builder.OpenElement(25, "input");
        __builder.AddAttribute(26, "type", "date");
        __builder.AddAttribute(27, "class", "input");
        // HTML date inputs expect yyyy-MM-dd, hence the invariant culture; a null _needBy renders
        // an empty field.
        __builder.AddAttribute(28, "value", 
#nullable restore
#line 17 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
               _needBy?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture)

#line default
#line hidden
#nullable disable
        );
        // An empty or unreadable date sets _needBy to null, and that null is sent as
        // RequiredByDate.
        __builder.AddAttribute(29, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => _needBy = DateOnly.TryParse(e.Value?.ToString(), out var d) ? d : null));
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(30, "\n\n    ");
        __builder.OpenElement(31, "div");
        __builder.AddAttribute(32, "class", "section-title");
        __builder.AddMarkupContent(33, "<span>Items to buy</span>");
        __builder.OpenElement(34, "span");
        __builder.AddContent(35, 
#nullable restore
#line 22 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                        _items.Count

#line default
#line hidden
#nullable disable
        );
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(36, "\n    ");
        __builder.OpenElement(37, "div");
        __builder.AddAttribute(38, "class", "card list");
#nullable restore
#line 24 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
         // One row per draft item, in insertion order; that order later becomes each line's
         // SortOrder.
         foreach (var it in _items)
        {

#line default
#line hidden
#nullable disable
            __builder.OpenElement(39, "div");
            __builder.AddAttribute(40, "class", "list-item");
            __builder.AddAttribute(41, "style", "cursor:default");
            __builder.OpenElement(42, "span");
            __builder.AddAttribute(43, "class", "li-body");
            __builder.OpenElement(44, "span");
            __builder.AddAttribute(45, "class", "li-title");
            __builder.AddAttribute(46, "style", "display:block");
            __builder.AddContent(47, 
#nullable restore
#line 28 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                      it.Name

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.AddMarkupContent(48, "\n                    ");
            __builder.OpenElement(49, "span");
            __builder.AddAttribute(50, "class", "li-sub");
            __builder.AddAttribute(51, "style", "display:block");
            __builder.AddContent(52, "Qty ");
            __builder.AddContent(53, global::GalvoTro.Accounting.Mobile.BusinessApp.Services.Fmt.Num(
#nullable restore
#line 29 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                                                       it.Qty

#line default
#line hidden
#nullable disable
            ));
            // The target suffix appears only when Target has a value, so an item added without a
            // target rate shows just its quantity.
            __builder.AddContent(54, 
#nullable restore
#line 29 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                                                                            it.Target is { } t ? " · target " + global::GalvoTro.Accounting.Mobile.BusinessApp.Services.Fmt.Money(t, true) : ""

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.AddMarkupContent(55, "\n                ");
            __builder.OpenElement(56, "span");
            __builder.AddAttribute(57, "class", "li-trail");
            __builder.OpenElement(58, "button");
            __builder.AddAttribute(59, "class", "icon-btn plain");
            __builder.AddAttribute(60, "aria-label", "Remove");
            // Each button captures its own item, and List.Remove on the class Item matches by
            // reference, so only that row's entry is removed. The removal runs in the click
            // handler and not during the loop, and the following render shows the shorter list.
            __builder.AddAttribute(61, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _items.Remove(it)));
            __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(62);
            __builder.AddComponentParameter(63, "Name", "x");
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 32 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
        }

#line default
#line hidden
#nullable disable
        __builder.OpenElement(64, "button");
        __builder.AddAttribute(65, "class", "list-item");
        // Opens the sheet through OpenAdd, so every new item starts from a reset draft.
        __builder.AddAttribute(66, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, OpenAdd));
        __builder.OpenElement(67, "span");
        __builder.AddAttribute(68, "class", "avatar");
        __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(69);
        __builder.AddComponentParameter(70, "Name", "plus");
        __builder.CloseComponent();
        __builder.CloseElement();
        __builder.AddMarkupContent(71, "<span class=\"li-body\"><span class=\"li-title\">Add an item</span></span>");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(72, "\n\n    ");
        __builder.OpenElement(73, "div");
        __builder.AddAttribute(74, "class", "section-title");
        __builder.AddMarkupContent(75, "<span>Ask these vendors</span>");
        __builder.OpenElement(76, "span");
        __builder.AddContent(77, 
#nullable restore
#line 37 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                        _vendors.Count

#line default
#line hidden
#nullable disable
        );
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(78, "\n    ");
        __builder.OpenElement(79, "div");
        __builder.AddAttribute(80, "class", "card pad");
        __builder.OpenElement(81, "div");
        __builder.AddAttribute(82, "class", "row wrap");
        __builder.AddAttribute(83, "style", "gap:6px");
#nullable restore
#line 39 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
         // One chip per chosen vendor, in the order they were added; VendorIds is sent in this
         // same order.
         foreach (var v in _vendors)
        {

#line default
#line hidden
#nullable disable
            __builder.OpenElement(84, "span");
            __builder.AddAttribute(85, "class", "badge info");
            __builder.AddContent(86, 
#nullable restore
#line 41 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                          v.Name

#line default
#line hidden
#nullable disable
            );
            __builder.AddContent(87, " ");
            __builder.OpenElement(88, "button");
            __builder.AddAttribute(89, "class", "icon-btn plain");
            __builder.AddAttribute(90, "style", "padding:0 0 0 6px");
            __builder.AddAttribute(91, "aria-label", "Remove");
            // Vend is a record, so Remove matches by value (Id and Name); OnVendorPickedAsync
            // keeps ids unique, so this removes exactly this chip.
            __builder.AddAttribute(92, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, () => _vendors.Remove(v)));
            __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(93);
            __builder.AddComponentParameter(94, "Name", "x");
            __builder.AddComponentParameter(95, "Size", 14);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 43 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
        }

#line default
#line hidden
#nullable disable
        __builder.CloseElement();
        __builder.AddMarkupContent(96, "\n        ");
        // The vendor lookup does not add chips itself. The ValueChanged callback goes to
        // OnVendorPickedAsync, which adds the id, and OnPicked goes to OnVendorItem, which
        // supplies the name.
        __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.LookupField>(97);
        __builder.AddComponentParameter(98, "Kind", global::GalvoTro.Accounting.Mobile.BusinessApp.Services.LookupKind.Vendor);
        __builder.AddComponentParameter(99, "Label", "Add a vendor");
        __builder.AddComponentParameter(100, "Value", 
#nullable restore
#line 45 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
             _pickVendor

#line default
#line hidden
#nullable disable
        );
        __builder.AddComponentParameter(101, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, OnVendorPickedAsync));
        __builder.AddComponentParameter(102, "OnPicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::GalvoTro.Accounting.Mobile.BusinessApp.Services.LookupItem>(this, OnVendorItem));
        // SaveAsync itself only rejects an empty vendor list; a single vendor is accepted.
        __builder.AddComponentParameter(103, "Hint", "Pick two or more to compare their prices.");
        __builder.CloseComponent();
        __builder.CloseElement();
#nullable restore
#line 50 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
         if (_error is not null)
        {

#line default
#line hidden
#nullable disable
            __builder.OpenElement(104, "div");
            __builder.AddAttribute(105, "class", "banner warn mt");
            __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Icon>(106);
            __builder.AddComponentParameter(107, "Name", "alert");
            __builder.CloseComponent();
            __builder.OpenElement(108, "span");
            __builder.AddContent(109, 
#nullable restore
#line 52 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                         _error

#line default
#line hidden
#nullable disable
            );
            __builder.CloseElement();
            __builder.CloseElement();
#nullable restore
#line 53 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
        }

#line default
#line hidden
#nullable disable
        __builder.OpenElement(110, "button");
        __builder.AddAttribute(111, "class", "btn btn-primary mt");
        __builder.AddAttribute(112, "style", "width:100%");
        // Disabling the button while _busy is true keeps a second click from sending another
        // request during the await.
        __builder.AddAttribute(113, "disabled", 
#nullable restore
#line 55 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                      _busy

#line default
#line hidden
#nullable disable
        );
        __builder.AddAttribute(114, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, SaveAsync));
#nullable restore
#line 56 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
         if (_busy)
        {

#line default
#line hidden
#nullable disable
            __builder.AddMarkupContent(115, "<span class=\"spinner sm\"></span>");
#nullable restore
#line 58 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
        }

#line default
#line hidden
#nullable disable
        __builder.AddMarkupContent(116, " Create RFQ\n    ");
        __builder.CloseElement();
        __builder.CloseElement();
        __builder.AddMarkupContent(117, "\n\n");
        __builder.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.Sheet>(118);
        __builder.AddComponentParameter(119, "Title", "Add an item");
        __builder.AddComponentParameter(120, "Open", 
#nullable restore
#line 61 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                _addOpen

#line default
#line hidden
#nullable disable
        );
        // Closing the sheet without pressing "Add item" leaves the draft fields as they were; the
        // next OpenAdd resets them.
        __builder.AddComponentParameter(121, "OpenChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => _addOpen = __value, _addOpen)));
        __builder.AddAttribute(122, "ChildContent", (Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            __builder2.OpenComponent<global::GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared.LookupField>(123);
            __builder2.AddComponentParameter(124, "Kind", global::GalvoTro.Accounting.Mobile.BusinessApp.Services.LookupKind.Product);
            __builder2.AddComponentParameter(125, "Label", "Product");
            __builder2.AddComponentParameter(126, "Required", true);
            __builder2.AddComponentParameter(127, "Value", 
#nullable restore
#line 62 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                  _prodId

#line default
#line hidden
#nullable disable
            );
            // Only the id is stored here; the matching name arrives through OnPicked below, and a
            // null item clears _prodName.
            __builder2.AddComponentParameter(128, "ValueChanged", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<int?>(this, (int? v) => _prodId = v));
            __builder2.AddComponentParameter(129, "OnPicked", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<global::GalvoTro.Accounting.Mobile.BusinessApp.Services.LookupItem>(this, (global::GalvoTro.Accounting.Mobile.BusinessApp.Services.LookupItem p) => _prodName = p?.Name));
            __builder2.CloseComponent();
            __builder2.AddMarkupContent(130, "\n    ");
            __builder2.OpenElement(131, "div");
            __builder2.AddAttribute(132, "class", "field");
            __builder2.AddMarkupContent(133, "<label>Quantity</label>");
            __builder2.OpenElement(134, "input");
            __builder2.AddAttribute(135, "class", "input");
            __builder2.AddAttribute(136, "inputmode", "decimal");
            // Display only: 2 shows as "2", 1.5 as "1.5" and 1.234 as "1.23", while _qty keeps its
            // full value until the next change.
            __builder2.AddAttribute(137, "value", 
#nullable restore
#line 64 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                               _qty.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)

#line default
#line hidden
#nullable disable
            );
            // Unreadable input becomes 0 through Num, which disables the Add button below.
            __builder2.AddAttribute(138, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => _qty = Num(e.Value)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(139, "\n    ");
            __builder2.OpenElement(140, "div");
            __builder2.AddAttribute(141, "class", "field");
            __builder2.AddMarkupContent(142, "<label>Target rate <span class=\"muted\">(optional)</span></label>");
            __builder2.OpenElement(143, "input");
            __builder2.AddAttribute(144, "class", "input");
            __builder2.AddAttribute(145, "inputmode", "decimal");
            __builder2.AddAttribute(146, "value", 
#nullable restore
#line 66 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                               _target?.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)

#line default
#line hidden
#nullable disable
            );
            __builder2.AddAttribute(147, "onchange", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.ChangeEventArgs>(this, (Microsoft.AspNetCore.Components.ChangeEventArgs e) => _target = NumN(e.Value)));
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.AddMarkupContent(148, "\n    ");
            __builder2.OpenElement(149, "button");
            __builder2.AddAttribute(150, "class", "btn btn-primary");
            __builder2.AddAttribute(151, "style", "width:100%");
            // Disabled when no positive product id is chosen (null counts) or when the quantity is
            // zero or negative.
            __builder2.AddAttribute(152, "disabled", 
#nullable restore
#line 67 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
                                               _prodId is not > 0 || _qty <= 0

#line default
#line hidden
#nullable disable
            );
            __builder2.AddAttribute(153, "onclick", Microsoft.AspNetCore.Components.EventCallback.Factory.Create<Microsoft.AspNetCore.Components.Web.MouseEventArgs>(this, AddItem));
            __builder2.AddContent(154, "Add item");
            __builder2.CloseElement();
        }
        ));
        __builder.CloseComponent();
    }

#nullable restore
#line 201 "C:\Projects\GalvoTro.Accounting\BusinessApp\Components\Pages\Rfq\RfqNew.razor"
      
    /// <summary>
    /// Resets only the draft fields (product, name, quantity 1, no target) and opens the sheet;
    /// items already added are untouched.
    /// </summary>
    private void OpenAdd()
    {
        _prodId = null;
        _prodName = null;
        _qty = 1m;
        _target = null;
        _addOpen = true;
    }

    private void AddItem()
    {
        // Repeats the product guard of the disabled button, since AddItem can also be reached
        // while the button state is stale.
        if (_prodId is not > 0) return;
        // Lines are merged by product, so _items never holds the same ProductId twice.
        var existing = _items.FirstOrDefault(i => i.ProductId == _prodId);
        if (existing is not null)
        {
            // Merging adds only the quantity; the existing Name and Target are kept. For example,
            // an item with quantity 2 and target 5, added again with quantity 3 and target 4,
            // becomes quantity 5 with target 5.
            existing.Qty += _qty;
        }
        else
        {
            _items.Add(new Item { ProductId = _prodId.Value, Name = _prodName ?? $"Product {_prodId}",
                Qty = _qty, Target = _target });
        }
        // The sheet closes only after an item was added or merged; the early return above leaves
        // it open.
        _addOpen = false;
    }

    /// <summary>Keep the picked vendor's name so it can be shown as a chip.</summary>
    private void OnVendorItem(LookupItem v)
    {
        // Stored for OnVendorPickedAsync, which uses it as the chip name for an id that is not in
        // the list yet.
        _vendorName = v?.Name;
        // The lookup reports the id (ValueChanged) before the item, so the chip just added takes
        // its name here.
        var i = v is null ? -1 : _vendors.FindIndex(x => x.Id == v.Id);
        // Vend is immutable, so the entry is replaced with a copy carrying the new name; a null
        // item or an id not in the list leaves _vendors unchanged.
        if (i >= 0) _vendors[i] = _vendors[i] with { Name = v!.Name };
    }

    /// <summary>
    /// Adds a chip only for a positive id not already listed, so repeat picks and a cleared lookup
    /// (null) add nothing. The name comes from _vendorName when set, or "Vendor {id}" otherwise,
    /// and OnVendorItem corrects it once the item arrives. The method has no asynchronous work and
    /// returns a completed task.
    /// </summary>
    private Task OnVendorPickedAsync(int? id)
    {
        if (id is > 0 && _vendors.All(v => v.Id != id))
            _vendors.Add(new Vend(id.Value, _vendorName ?? $"Vendor {id}"));
        _pickVendor = null;
        return Task.CompletedTask;
    }

    /// <summary>
    /// Parses with NumberStyles.Any under the invariant culture, and null or unparseable input
    /// gives 0. For example, "1,500" gives 1500 and "abc" gives 0. A comma is read as a group
    /// separator, so "1,5" gives 15.
    /// </summary>
    private static decimal Num(object? v) =>
        decimal.TryParse(v?.ToString(), System.Globalization.NumberStyles.Any,
            System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : 0;
    /// <summary>
    /// Keeps only positive values: "4.5" gives 4.5, while "0", "-3" and "abc" all give null, so an
    /// empty target field means no target rate.
    /// </summary>
    private static decimal? NumN(object? v) => Num(v) is > 0 and var d ? d : null;

    /// <summary>
    /// Validates, builds a SaveRfqRequest from the page state and submits it; the checks run in
    /// order, so only the first problem found is shown.
    /// </summary>
    private async Task SaveAsync()
    {
        _error = null;
        // Checked before the vendors, so with both lists empty the user sees the item message
        // first.
        if (_items.Count == 0) { _error = "Add at least one item."; return; }
        if (_vendors.Count == 0) { _error = "Choose the vendors to ask."; return; }
        // Set before the await so the render that happens during the call shows the spinner and
        // the disabled button.
        _busy = true;
        // The document date is the device's local today. Lines are numbered from the list order
        // (first item 1, second 2), and VendorIds follow chip order. If the call throws, the
        // exception propagates and the line that sets _busy back to false is not reached.
        var r = await Api.CreateRfqAsync(new GalvoTro.Accounting.Model.DTOs.Quotation.SaveRfqRequest
        {
            DocumentDate = DateOnly.FromDateTime(DateTime.Today),
            RequiredByDate = _needBy,
            Title = _title,
            Lines = _items.Select((i, n) => new GalvoTro.Accounting.Model.DTOs.Quotation.RfqLineDto
            {
                SortOrder = n + 1, ProductId = i.ProductId, Quantity = i.Qty, TargetRate = i.Target
            }).ToList(),
            VendorIds = _vendors.Select(v => v.Id).ToList()
        });
        _busy = false;
        // A response with Success set but no Data is also treated as a failure, because the next
        // steps need Data's number and id.
        if (!r.Success || r.Data is null)
        {
            // The server's message is shown when it has text; otherwise a generic message is used.
            _error = string.IsNullOrWhiteSpace(r.Message) ? "Could not create the RFQ." : r.Message;
            return;
        }
        Toasts.Success($"{r.Data.DocumentNo} created");
        // replace: true swaps this form out of the history, so going back does not return to the
        // submitted form.
        Nav.NavigateTo($"/rfq/{r.Data.Id}", replace: true);
    }

    /// <summary>
    /// Shows the success toast after the RFQ is created.
    /// </summary>
    [Inject] private ToastService Toasts { get; set; } = default!;
    /// <summary>
    /// Used to open the new RFQ's page after a successful save.
    /// </summary>
    [Inject] private NavigationManager Nav { get; set; } = default!;
    /// <summary>
    /// Quotation API client; SaveAsync uses only CreateRfqAsync.
    /// </summary>
    [Inject] private IQuotationHttpService Api { get; set; } = default!;

    /// <summary>
    /// Defaults to seven days after the local date when the page is created, so a form opened on a
    /// Monday starts with the following Monday.
    /// </summary>
    private DateOnly? _needBy = DateOnly.FromDateTime(DateTime.Today.AddDays(7));
    /// <summary>
    /// The list reference is fixed, but its contents change through AddItem and the remove buttons.
    /// </summary>
    private readonly List<Item> _items = new();
    /// <summary>
    /// Vendor chips; OnVendorPickedAsync keeps their ids unique.
    /// </summary>
    private readonly List<Vend> _vendors = new();
    /// <summary>
    /// Draft quantity of the sheet; OpenAdd resets it to 1.
    /// </summary>
    private decimal _qty = 1m;

    /// <summary>
    /// A mutable class so AddItem can raise Qty in place when merging, and so Remove matches rows
    /// by reference.
    /// </summary>
    private sealed class Item
    {
        public int ProductId;
        public decimal Qty;
        public decimal? Target;
        public string Name = "";
    }

    /// <summary>
    /// A record, which gives the value equality used by Remove and the with-copy used by
    /// OnVendorItem to rename a chip.
    /// </summary>
    private sealed record Vend(int Id, string Name);

}
#pragma warning restore 1591
