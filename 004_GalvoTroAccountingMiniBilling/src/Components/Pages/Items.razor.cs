/*
 * Lists products that match a search text in a table and edits one product at a time in a side
 * form. OnParametersSetAsync goes first: a non-empty q query value seeds the search, settings
 * decide whether stock appears, and the company's bill type decides whether GST and HSN fields
 * appear; then Load fills the table through ProductService. New or Edit sets _edit, which makes
 * the form render, and the form's inputs write straight into that Product. Save, Remove and Close
 * clear _edit when they succeed and reload the list. Removing needs two clicks, tracked by
 * _confirmRemove.
 */
namespace GalvoTro.Accounting.MiniBilling.Components.Pages
{
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

/// <summary>Item list and editor.</summary>
[Route("/items")]
public class Items : ComponentBase
{
    /// <summary>
    /// Every Load replaces this list as a whole; the table rows and the empty message are rendered
    /// from it.
    /// </summary>
    private List<ProductListItem> _items = [];

    /// <summary>
    /// A default instance, so the first render, before OnParametersSetAsync has loaded settings,
    /// still has a StockEnabled value to read.
    /// </summary>
    private ShopSettings _settings = new ShopSettings();

    /// <summary>
    /// Survives parameter changes: q overwrites it only when non-empty, otherwise the last typed
    /// text stays.
    /// </summary>
    private string _search = "";

    /// <summary>True for a GST register, so the editor asks for GST and HSN.</summary>
    private bool _taxed;

    /// <summary>
    /// The product shown in the form, or null when the form is hidden. For Edit it is the same
    /// object as the table row, so typed values change that row's object before any save.
    /// </summary>
    private Product? _edit;
    /// <summary>
    /// First-click flag for the two-step remove. New and Edit clear it, so a pending confirmation
    /// never carries over to another product.
    /// </summary>
    private bool _confirmRemove;

    /// <summary>Searchable list.</summary>
    [Inject]
    private ProductService Products { get; set; } = default!;

    /// <summary>Shop settings, to say whether stock is on.</summary>
    [Inject]
    private SettingsService SettingsService { get; set; } = default!;

    /// <summary>Toasts.</summary>
    [Inject]
    private UiState Ui { get; set; } = default!;

    /// <summary>Search box, pasted from the global box.</summary>
    [SupplyParameterFromQuery(Name = "q")]
    private string? Query { get; set; }

    /// <inheritdoc />
    protected override async Task OnParametersSetAsync()
    {
        // An empty or missing q leaves the current search untouched, e.g. after searching "tea", a
        // navigation without q keeps searching "tea".
        if (Query is { Length: > 0 })
        {
            this._search = Query;
        }

        // Runs on every parameter set, so settings and company are reread each time rather than
        // kept from the first load.
        this._settings = await this.SettingsService.GetAsync();
        Company? co = await this.SettingsService.GetCompanyAsync();
        // A missing company counts as untaxed, and the comparison is exact, so only the BillType
        // value "TaxInvoice" shows the GST and HSN fields.
        this._taxed = co?.BillType == "TaxInvoice";
        await this.Load();
    }

    private async Task Load()
    {
        this._items = await this.Products.SearchAsync(this._search, 200);
    }

    /// <summary>
    /// Runs on every input event, so each keystroke replaces _search and reloads the list; a null
    /// value becomes an empty search.
    /// </summary>
    private async Task Search(ChangeEventArgs e)
    {
        this._search = e.Value?.ToString() ?? "";
        await this.Load();
    }

    /// <summary>
    /// Replaces any product already open in the form without saving it.
    /// </summary>
    private void New()
    {
        this._edit = new Product();
        this._confirmRemove = false;
    }

    private void Edit(Product p)
    {
        this._edit = p;
        this._confirmRemove = false;
    }

    /// <summary>
    /// Drops the form without saving, then reloads so the table shows what SearchAsync returns
    /// rather than the object being edited.
    /// </summary>
    private async Task Close() { this._edit = null; await this.Load(); }

    private async Task Save()
    {
        // Reachable only from the form, which renders only while _edit is set.
        Product edit = this._edit!;
        try
        {
            // The duplicate-name check runs before the save, with the product's name and Id. A
            // match only changes the toast text and never stops SaveAsync.
            bool sameName = await this.Products.NameExistsAsync(edit.ProductName, edit.Id);
            await this.Products.SaveAsync(edit);
            this.Ui.Show(sameName ? "Saved. Note: another item has the same name." : "Item saved.");
            // Cleared only after a successful save; on an exception the form stays open with the
            // entered values so they can be corrected.
            this._edit = null;
        }
        catch (System.Exception e)
        {
            this.Ui.Error(e.Message);
        }

        await this.Load();
    }

    private async Task Remove()
    {
        // The first click only arms the confirmation. The re-render relabels the button "Confirm
        // remove", and only a second click deletes.
        if (!this._confirmRemove)
        {
            this._confirmRemove = true;
            return;
        }

        try
        {
            // On failure, _edit and the armed flag both stay set, so the form remains open and the
            // next click retries the delete without asking again.
            await this.Products.DeleteAsync(this._edit!.Id);
            this._edit = null;
            this.Ui.Show("Item removed. Old bills keep it.");
        }
        catch (System.Exception e)
        {
            this.Ui.Error(e.Message);
        }

        await this.Load();
    }

    /// <inheritdoc />
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toolbar");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "search");
        builder.AddAttribute(4, "placeholder", "Search name, code or barcode");
        builder.AddAttribute(5, "value", this._search);
        builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, this.Search));
        builder.CloseElement();
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "right");
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "type", "button");
        builder.AddAttribute(12, "class", "btn primary");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.New));
        builder.OpenComponent<Icon>(14);
        builder.AddComponentParameter(15, "Name", "plus");
        builder.CloseComponent();
        builder.AddContent(16, "New item");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "split");
        builder.OpenElement(20, "section");
        builder.AddAttribute(21, "class", "card table-card grow");
        builder.OpenElement(22, "table");
        builder.OpenElement(23, "thead");
        builder.OpenElement(24, "tr");
        builder.AddMarkupContent(25, "<th>Code</th>");
        builder.AddMarkupContent(26, "<th>Item</th>");
        builder.AddMarkupContent(27, "<th class=\"num\">Rate</th>");
        // The header and each row test the same StockEnabled flag, so the Stock column appears in
        // both or in neither.
        if (this._settings.StockEnabled)
        {
            builder.AddMarkupContent(28, "<th class=\"num\">Stock</th>");
        }

        builder.AddMarkupContent(29, "<th></th>");
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(31, "tbody");
        foreach (ProductListItem item in this._items)
        {
            builder.OpenElement(32, "tr");
            builder.OpenElement(33, "td");
            builder.AddContent(34, item.Product.ProductCode);
            builder.CloseElement();
            builder.OpenElement(35, "td");
            builder.AddContent(36, item.Product.ProductName);
            builder.CloseElement();
            builder.OpenElement(37, "td");
            builder.AddAttribute(38, "class", "num");
            // Always two decimals in the current culture, e.g. 12.5 shows as 12.50.
            builder.AddContent(39, item.Product.SalesPrice.ToString("0.00"));
            builder.CloseElement();
            if (this._settings.StockEnabled)
            {
                builder.OpenElement(40, "td");
                builder.AddAttribute(41, "class", "num");
                // Up to three decimals with trailing zeros dropped, e.g. 2.50 shows as 2.5 and 3
                // shows as 3.
                builder.AddContent(42, item.Stock.ToString("0.###"));
                builder.CloseElement();
            }

            builder.OpenElement(43, "td");
            builder.AddAttribute(44, "class", "num");
            builder.OpenElement(45, "button");
            builder.AddAttribute(46, "type", "button");
            builder.AddAttribute(47, "class", "link");
            // The foreach variable is captured per iteration, so each Edit button opens its own
            // row's product.
            builder.AddAttribute(48, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => this.Edit(item.Product)));
            builder.AddContent(49, "Edit");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
        builder.CloseElement();
        // Shown whenever the list is empty, whether no items exist or the search matched nothing;
        // the header row still renders above it.
        if (this._items.Count == 0)
        {
            builder.OpenElement(50, "div");
            builder.AddAttribute(51, "class", "empty");
            builder.OpenComponent<Icon>(52);
            builder.AddComponentParameter(53, "Name", "package");
            builder.CloseComponent();
            builder.AddMarkupContent(54, "<div>No items yet. Add your first item.</div>");
            builder.CloseElement();
        }

        builder.CloseElement();
        if (this._edit != null)
        {
            builder.OpenElement(55, "form");
            builder.AddAttribute(56, "class", "card aside");
            // The Save button is a submit button, so clicking it raises this event. Close and
            // Remove are type button and do not submit.
            builder.AddAttribute(57, "onsubmit", EventCallback.Factory.Create<System.EventArgs>(this, this.Save));
            builder.OpenElement(58, "h3");
            // A product with Id 0 counts as not yet saved, which also hides the Remove button
            // further down.
            builder.AddContent(59, this._edit.Id == 0 ? "New item" : "Edit item");
            builder.CloseElement();

            builder.OpenElement(61, "label");
            builder.AddContent(62, "Name");
            builder.OpenElement(63, "input");
            builder.AddAttribute(64, "value", BindConverter.FormatValue(this._edit.ProductName));
            // Each binder writes into _edit on change, so the form edits the Product object itself
            // rather than a copy.
            builder.AddAttribute(65, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.ProductName = v, this._edit.ProductName));
            // Tells the renderer that this event updates the value attribute, so its stored value
            // stays in line with what the user typed.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(67, "label");
            builder.AddContent(68, "Sale rate");
            builder.OpenElement(69, "input");
            builder.AddAttribute(70, "type", "number");
            builder.AddAttribute(71, "step", "any");
            builder.AddAttribute(72, "min", "0");
            // Number inputs format and parse with the invariant culture, so a value such as 12.5
            // round-trips with a dot as separator whatever the UI culture.
            builder.AddAttribute(73, "value", BindConverter.FormatValue(this._edit.SalesPrice, CultureInfo.InvariantCulture));
            builder.AddAttribute(74, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.SalesPrice = v, this._edit.SalesPrice, CultureInfo.InvariantCulture));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(76, "label");
            builder.AddContent(77, "Unit (optional)");
            builder.OpenElement(78, "input");
            builder.AddAttribute(79, "placeholder", "pcs, kg, box");
            builder.AddAttribute(80, "value", BindConverter.FormatValue(this._edit.Unit));
            builder.AddAttribute(81, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.Unit = v, this._edit.Unit));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // These fields render only for a taxed register; otherwise GstPercent and HsnCode keep
            // whatever the Product already holds.
            if (this._taxed)
            {
                builder.OpenElement(82, "label");
                builder.AddContent(83, "GST %");
                builder.OpenElement(84, "input");
                builder.AddAttribute(85, "type", "number");
                builder.AddAttribute(86, "step", "any");
                builder.AddAttribute(87, "min", "0");
                builder.AddAttribute(88, "value", BindConverter.FormatValue(this._edit.GstPercent, CultureInfo.InvariantCulture));
                builder.AddAttribute(89, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.GstPercent = v, this._edit.GstPercent, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();

                builder.OpenElement(91, "label");
                builder.AddContent(92, "HSN (optional)");
                builder.OpenElement(93, "input");
                builder.AddAttribute(94, "value", BindConverter.FormatValue(this._edit.HsnCode));
                builder.AddAttribute(95, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.HsnCode = v, this._edit.HsnCode));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(96, "label");
            builder.AddContent(97, "Barcode (optional)");
            builder.OpenElement(98, "input");
            builder.AddAttribute(99, "value", BindConverter.FormatValue(this._edit.Barcode));
            builder.AddAttribute(100, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.Barcode = v, this._edit.Barcode));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            // Opening stock is asked for only when stock is on, matching the Stock column in the
            // table.
            if (this._settings.StockEnabled)
            {
                builder.OpenElement(101, "label");
                builder.AddContent(102, "Opening stock");
                builder.OpenElement(103, "input");
                builder.AddAttribute(104, "type", "number");
                builder.AddAttribute(105, "step", "any");
                builder.AddAttribute(106, "value", BindConverter.FormatValue(this._edit.OpeningStock, CultureInfo.InvariantCulture));
                builder.AddAttribute(107, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.OpeningStock = v, this._edit.OpeningStock, CultureInfo.InvariantCulture));
                builder.SetUpdatesAttributeName("value");
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(108, "label");
            builder.AddContent(109, "Code (empty = automatic)");
            builder.OpenElement(110, "input");
            builder.AddAttribute(111, "value", BindConverter.FormatValue(this._edit.ProductCode));
            builder.AddAttribute(112, "onchange", EventCallback.Factory.CreateBinder(this, v => this._edit!.ProductCode = v, this._edit.ProductCode));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(114, "div");
            builder.AddAttribute(115, "class", "row end");
            // Remove is offered only for a saved product, because Remove deletes by _edit.Id.
            if (this._edit.Id != 0)
            {
                builder.OpenElement(116, "button");
                builder.AddAttribute(117, "type", "button");
                builder.AddAttribute(118, "class", "btn danger");
                builder.AddAttribute(119, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Remove));
                builder.AddContent(120, this._confirmRemove ? "Confirm remove" : "Remove");
                builder.CloseElement();
            }

            builder.OpenElement(121, "button");
            builder.AddAttribute(122, "type", "button");
            builder.AddAttribute(123, "class", "btn");
            builder.AddAttribute(124, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.Close));
            builder.AddContent(125, "Close");
            builder.CloseElement();
            builder.AddMarkupContent(127, "<button type=\"submit\" class=\"btn primary\">Save</button>");
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.CloseElement();
    }
}
}
