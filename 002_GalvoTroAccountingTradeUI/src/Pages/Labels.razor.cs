/*
 * Builds a sheet of barcode labels from chosen products and prints it through the browser. Picking
 * a product in the Lookup runs AddAsync, which fetches that product. It takes the first of its
 * barcode, SKU or product code that Code128 can encode and adds a row to items. Each row's copies
 * and price are edited in place. The same items list also drives the label grid, which repeats
 * each item up to its clamped copy count. PrintAsync then calls the browser's print for the whole
 * page.
 */
namespace GalvoTro.Accounting.Trade.UI.Pages;

using System.Globalization;
using System.Linq;
using System.Text.Json;
using GalvoTro.Accounting.Model.Pos;
using GalvoTro.Accounting.Trade.UI.Components;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

/// <summary>
/// Print barcode labels: pick items, give each a copy count, print a sheet.
/// The codes come from the item master's barcode, SKU or item code.
/// </summary>
[Route("/trade/labels")]
public class Labels : TradeScreen
{
    /// <summary>
    /// One entry per added row. The same product can be added more than once, and each add becomes
    /// its own row.
    /// </summary>
    readonly List<Item> items = [];
    int perRow = 3;
    /// <summary>
    /// Captured during render so AddAsync can clear the search box once an item has been added.
    /// </summary>
    Lookup? productBox;
    [Inject] IJSRuntime JS { get; set; } = default!;

    /// <summary>
    /// Uses the same 0 to 500 clamp as the label loop, so the count on the button matches the
    /// labels drawn. For example, copies of 600, 2 and -3 give 500 + 2 + 0 = 502.
    /// </summary>
    int Total => this.items.Sum(i => Math.Clamp(i.Copies, 0, 500));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", new RenderFragment(title => title.AddContent(2, "Barcode labels")));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<TradePage>(4);
        builder.AddComponentParameter(5, "Title", "Barcode labels");
        builder.AddComponentParameter(6, "Subtitle", "Many items, many copies, one print");
        builder.AddComponentParameter(7, "Error", this.Error);
        builder.AddComponentParameter(8, "Notice", this.Notice);
        builder.AddComponentParameter(9, "Loading", this.Busy);
        builder.AddAttribute(10, "ChildContent", new RenderFragment(this.RenderSheet));
        builder.CloseComponent();
    }

    void RenderSheet(RenderTreeBuilder b)
    {
        b.OpenElement(11, "section");
        b.AddAttribute(12, "class", "tr-card tr-noprint");
        b.OpenComponent<Lookup>(13);
        b.AddComponentParameter(14, "Label", "Add an item");
        b.AddComponentParameter(15, "Url", "api/CommercialMasters/products");
        b.AddComponentParameter(16, "NameField", "productName");
        b.AddComponentParameter(17, "CodeField", "productCode");
        b.AddComponentParameter(18, "Picked", EventCallback.Factory.Create<Lookup.Item>(this, this.AddAsync));
        b.AddComponentReferenceCapture(19, box => this.productBox = (Lookup)box);
        b.CloseComponent();

        foreach (var item in this.items)
        {
            b.OpenElement(20, "div");
            b.AddAttribute(21, "class", "tr-grid");
            // Keys each row by its Item instance. Removing a row from the middle then leaves the
            // other rows' inputs attached to their own items.
            b.SetKey(item);
            b.OpenElement(22, "div");
            b.OpenElement(23, "b");
            b.AddContent(24, item.Name);
            b.CloseElement();
            b.OpenElement(25, "div");
            b.AddAttribute(26, "class", "tr-muted");
            b.AddContent(27, item.Code);
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(28, "\n                ");

            b.OpenElement(29, "label");
            b.AddContent(30, "Copies ");
            b.OpenElement(31, "input");
            b.AddAttribute(32, "type", "number");
            b.AddAttribute(33, "min", "1");
            b.AddAttribute(34, "max", "500");
            b.AddAttribute(35, "value", BindConverter.FormatValue(item.Copies, CultureInfo.InvariantCulture));
            // The binder writes into this row's Item. The input's min of 1 is not enforced here,
            // and zero or negative values just print no labels.
            b.AddAttribute(36, "onchange", EventCallback.Factory.CreateBinder(this, (int v) => item.Copies = v, item.Copies, CultureInfo.InvariantCulture));
            b.SetUpdatesAttributeName("value");
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(37, "\n                ");

            b.OpenElement(38, "label");
            b.AddContent(39, "Price on label ");
            b.OpenElement(40, "input");
            b.AddAttribute(41, "type", "number");
            b.AddAttribute(42, "min", "0");
            b.AddAttribute(43, "step", "0.01");
            b.AddAttribute(44, "placeholder", "No price");
            b.AddAttribute(45, "value", BindConverter.FormatValue(item.Price, CultureInfo.InvariantCulture));
            b.AddAttribute(46, "onchange", EventCallback.Factory.CreateBinder(this, (decimal? v) => item.Price = v, item.Price, CultureInfo.InvariantCulture));
            b.SetUpdatesAttributeName("value");
            b.CloseElement();
            b.CloseElement();
            b.AddMarkupContent(47, "\n                ");

            b.OpenElement(48, "div");
            b.AddAttribute(49, "class", "tr-row");
            b.OpenElement(50, "button");
            b.AddAttribute(51, "type", "button");
            b.AddAttribute(52, "class", "tr-btn tr-small tr-danger");
            // Removes this Item by reference from the list.
            b.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => { this.items.Remove(item); }));
            b.AddContent(54, "Remove");
            b.CloseElement();
            b.CloseElement();
            b.CloseElement();
        }

        b.OpenElement(55, "div");
        b.AddAttribute(56, "class", "tr-row");
        b.OpenElement(57, "label");
        b.AddContent(58, "Labels per row ");
        b.OpenElement(59, "input");
        b.AddAttribute(60, "type", "number");
        b.AddAttribute(61, "min", "1");
        b.AddAttribute(62, "max", "6");
        b.AddAttribute(63, "value", BindConverter.FormatValue(this.perRow, CultureInfo.InvariantCulture));
        b.AddAttribute(64, "onchange", EventCallback.Factory.CreateBinder(this, (int v) => this.perRow = v, this.perRow, CultureInfo.InvariantCulture));
        b.SetUpdatesAttributeName("value");
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(65, "\n            ");
        b.OpenElement(66, "button");
        b.AddAttribute(67, "class", "tr-btn tr-primary");
        // With no items there is nothing to print.
        b.AddAttribute(68, "disabled", this.items.Count == 0);
        b.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, this.PrintAsync));
        b.AddContent(70, "Print ");
        b.AddContent(71, this.Total);
        b.AddContent(72, " labels");
        b.CloseElement();
        b.CloseElement();
        b.CloseElement();
        b.AddMarkupContent(73, "\n    ");

        b.OpenElement(74, "div");
        b.AddAttribute(75, "class", "tr-labels tr-print");
        // Clamped so the grid always has between 1 and 6 columns. For example, a typed 9 gives 6
        // and a typed 0 gives 1.
        b.AddAttribute(76, "style", "grid-template-columns: repeat(" + Math.Clamp(this.perRow, 1, 6).ToString() + ", 1fr)");
        foreach (var label in this.items)
        {
            for (int i = 0; i < Math.Clamp(label.Copies, 0, 500); i++)
            {
                b.OpenElement(77, "div");
                b.AddAttribute(78, "class", "tr-label");
                b.OpenElement(79, "div");
                b.AddAttribute(80, "class", "tr-label-name");
                b.AddContent(81, label.Name);
                b.CloseElement();
                b.AddMarkupContent(82, "\n                    ");
                // The SVG string is inserted as raw markup, not as escaped text. The code was
                // checked with Code128.CanEncode when the item was added.
                b.AddContent(83, new MarkupString(Code128.Svg(label.Code, 40)));
                b.AddMarkupContent(84, "\n                    ");
                b.OpenElement(85, "div");
                b.AddContent(86, label.Code);
                // A null or zero price fails the comparison, so the label shows only the code.
                // Otherwise it shows the price with two decimals after the "Rs" prefix.
                b.AddContent(87, label.Price > 0 ? $"  Rs {label.Price:0.00}" : "");
                b.CloseElement();
                b.CloseElement();
            }
        }
        b.CloseElement();
    }

    /// <summary>
    /// A null pick, from the Lookup being cleared, adds nothing.
    /// </summary>
    async Task AddAsync(Lookup.Item? picked)
    {
        if (picked is null)
        {
            return;
        }
        var product = await this.Run(() => this.Api.GetAsync<JsonElement>($"api/CommercialMasters/products/{picked.Id}"));
        string? code = null;
        // If the fetch does not yield a JSON object, no field is read, code stays null and the
        // error below is shown.
        if (product.ValueKind == JsonValueKind.Object)
        {
            // The order sets the priority. A printable barcode wins over the SKU, and the SKU wins
            // over the product code. A field that is missing, not a string, or not encodable is
            // skipped.
            foreach (string field in new[] { "barcode", "sku", "productCode" })
            {
                if (product.TryGetProperty(field, out var value)
                    && value.ValueKind == JsonValueKind.String
                    && Code128.CanEncode(value.GetString()))
                {
                    code = value.GetString();
                    break;
                }
            }
        }
        if (code is null)
        {
            // The item is not added and the search box keeps its text.
            this.Error = $"{picked.Name} has no barcode, SKU or code that can be printed.";
            return;
        }
        this.items.Add(new Item { Name = picked.Name, Code = code });
        this.productBox?.Clear();
    }

    async Task PrintAsync()
    {
        try
        {
            // Calls the browser's window.print, which prints the whole rendered page.
            await this.JS.InvokeVoidAsync("print");
        }
        catch (JSException)
        {
            // Where the JS call throws, the error is reported on screen instead of failing the
            // handler.
            this.Error = "Printing is not available on this device. Print the labels from the computer.";
        }
    }

    /// <summary>
    /// Copies and Price are properties because the input binders write them. Copies starts at 1, so
    /// a new row prints one label.
    /// </summary>
    sealed class Item
    {
        public string Name = "";
        public string Code = "";
        public int Copies { get; set; } = 1;
        public decimal? Price { get; set; }
    }
}
