/*
 * Lets the owner create or edit the shop's company record and billing settings, then save both
 * together. OnInitializedAsync loads the settings and any stored company. When no company exists,
 * it builds a new one prefilled from the licence and marks the page as new. The render tree is
 * built by hand from that state, and the field helpers' change binders write straight into the
 * company and settings objects. Save passes both objects to SettingsService; on a first save it
 * also starts a health run and goes to the root page. The PIN and test-print actions take effect
 * at once through their own services rather than waiting for Save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.Model.Printing;
using GalvoTro.Accounting.MiniBilling.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

/// <summary>
/// The shop's business setup and settings. With no shop yet it is the first screen, and saving
/// it opens the billing screen; afterwards the same screen is edited in place.
/// </summary>
[Route("/setup")]
[Route("/settings")]
public class ShopSetup : ComponentBase
{
    [Inject]
    private SettingsService Service { get; set; } = default!;

    [Inject]
    private UiState Ui { get; set; } = default!;

    [Inject]
    private BillOutput Output { get; set; } = default!;

    [Inject]
    private IJSRuntime Js { get; set; } = default!;

    [Inject]
    private NavigationManager Navigation { get; set; } = default!;

    [Inject]
    private IPlatformProbe Platform { get; set; } = default!;

    [Inject]
    private PinService Pins { get; set; } = default!;

    [Inject]
    private HealthService Health { get; set; } = default!;

    [Inject]
    private LicenceService Licence { get; set; } = default!;

    /// <summary>
    /// Mirrors whether a PIN is stored. It is read once at load and then kept in step by SetPin and
    /// RemovePin, and it picks the lock card's hint text and whether Remove PIN is offered.
    /// </summary>
    private bool _hasPin;
    /// <summary>
    /// Holds the typed PIN only until SetPin succeeds, then is cleared so the box empties. It is
    /// never loaded from storage.
    /// </summary>
    private string _pin = "";
    /// <summary>
    /// Null until initialisation assigns it, which is the signal BuildRenderTree uses to render
    /// nothing.
    /// </summary>
    private Company? _company;
    private ShopSettings _settings = new();
    private List<string> _printers = [];
    /// <summary>
    /// Set once at load. It decides the welcome layout, which cards are hidden, the save button's
    /// caption and whether Save navigates away.
    /// </summary>
    private bool _isNew;

    protected override async Task OnInitializedAsync()
    {
        _settings = await Service.GetAsync();
        // When no paper is stored, Paper is filled with the code BillPaper() resolves, so the
        // paper select shows that entry as chosen instead of a blank.
        _settings.Paper ??= _settings.BillPaper().Code;
        var existing = await Service.GetCompanyAsync();
        _isNew = existing is null;

        var business = Licence.Status.Licence?.Business;
        // A stored company is edited as loaded. Otherwise the name and phone come from the
        // licence's business details, falling back to an empty name and null phone when there is
        // none.
        _company = existing ?? new Company
        {
            CompanyName = business?.Name ?? "",
            Phone = business?.Phone,
        };
        _hasPin = await Pins.IsSetAsync();
        // A failure listing printers is shown as an error but does not stop the page. The list
        // stays empty, and the roll printer select then offers only the None entry.
        try { _printers = Platform.Printers().ToList(); } catch (Exception ex) { Ui.Error(ex.Message); }
    }

    private async Task SetPin()
    {
        try
        {
            // Only an empty PIN is refused here, by throwing into the local catch so the message
            // reaches Ui.Error. Any other input goes straight to Pins.SetAsync, and the flag and
            // box change only after that call returns without throwing.
            if (_pin.Length == 0)
            {
                throw new ArgumentException("The PIN is 4 to 6 digits.");
            }

            await Pins.SetAsync(_pin);
            _hasPin = true;
            _pin = "";
            Ui.Show("PIN saved.");
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    private async Task RemovePin()
    {
        // Passing null to SetAsync clears the stored PIN. Unlike SetPin there is no catch here, so
        // a failure is not routed to Ui.Error.
        await Pins.SetAsync(null);
        _hasPin = false;
        Ui.Show("PIN removed.");
    }

    private async Task Save()
    {
        try
        {
            // Company and settings are saved in one call with whatever the binders wrote,
            // including values in sections now hidden, such as a GSTIN typed before switching to
            // Unregistered.
            await Service.SaveAsync(_company!, _settings);
            Ui.Show("Saved.");
            if (_isNew)
            {
                // The health run is started without awaiting, so navigation to the billing screen
                // happens at once; its result is not observed here.
                _ = Health.RunAsync();
                Navigation.NavigateTo("/");
            }
        }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    private async Task TestPrint()
    {
        // A blank or whitespace shop name is replaced by a placeholder so the test bill always has
        // a heading. The JS runtime is handed over for the print step.
        try { await Output.TestPrintAsync(_settings, string.IsNullOrWhiteSpace(_company?.CompanyName) ? "Your shop" : _company!.CompanyName, Js); }
        catch (Exception ex) { Ui.Error(ex.Message); }
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var company = _company;
        // The first render happens when OnInitializedAsync reaches its first await, before
        // _company is assigned, so nothing is drawn until loading completes.
        if (company is null)
        {
            return;
        }

        builder.OpenElement(0, "div");
        // On first setup the wrapper takes the main class and full viewport height to act as a
        // full screen. When editing, both attributes are empty strings.
        builder.AddAttribute(1, "class", _isNew ? "main" : "");
        builder.AddAttribute(2, "style", _isNew ? "height:100vh" : "");
        if (_isNew)
        {
            builder.AddMarkupContent(3, "<div class=\"toolbar\"><div class=\"brand\" style=\"padding:0\"><img src=\"logo.png\" alt=\"Norbeza\"><div><div class=\"name\">Welcome</div><div class=\"product\">Set up your shop</div></div></div></div>");
        }

        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "grid2");

        // Business
        builder.OpenElement(6, "section");
        builder.AddAttribute(7, "class", "card");
        builder.AddMarkupContent(8, "<h3>Business</h3>");
        TextField(builder, 9, "Shop name", company.CompanyName, v => company.CompanyName = v);
        TextField(builder, 10, "Mobile", company.Phone, v => company.Phone = v);
        TextField(builder, 11, "Address", company.AddressLine1, v => company.AddressLine1 = v);
        TextField(builder, 12, "City", company.City, v => company.City = v);
        builder.OpenElement(13, "label");
        builder.AddContent(14, "Business type");
        builder.OpenElement(15, "select");
        builder.AddAttribute(16, "value", BindConverter.FormatValue(company.BillType));
        // The binder writes the choice into the company and, because the callback targets this
        // component, triggers a re-render. That makes the GSTIN, State and rates-include-GST
        // fields appear or hide at once.
        builder.AddAttribute(17, "onchange", EventCallback.Factory.CreateBinder(this, (string? v) => company.BillType = v, company.BillType));
        builder.SetUpdatesAttributeName("value");
        Option(builder, 18, "Unregistered", "Not registered under GST (Cash Memo)");
        Option(builder, 19, "TaxInvoice", "GST registered (Tax Invoice)");
        Option(builder, 20, "Composition", "Composition (Bill of Supply)");
        builder.CloseElement();
        builder.CloseElement();
        // Any BillType other than exactly Unregistered shows GSTIN and State, including a null
        // BillType on a new company. For example, TaxInvoice and Composition both show them.
        if (company.BillType != "Unregistered")
        {
            // Input is capped at 15 characters, the length of a GSTIN.
            TextField(builder, 21, "GSTIN", company.Gstin, v => company.Gstin = v, "15");
            builder.OpenElement(22, "label");
            builder.AddContent(23, "State");
            builder.OpenElement(24, "select");
            builder.AddAttribute(25, "value", BindConverter.FormatValue(company.StateId));
            // The empty Choose option binds back to a null StateId. Each state option carries its
            // numeric id, which the int? binder parses on change.
            builder.AddAttribute(26, "onchange", EventCallback.Factory.CreateBinder(this, (int? v) => company.StateId = v, company.StateId));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(27, "option");
            builder.AddAttribute(28, "value");
            builder.AddContent(29, "Choose");
            builder.CloseElement();
            // Every option in this loop reuses sequence 30; the renderer matches repeated entries
            // by their position.
            foreach (var (id, name) in GstStates.All)
            {
                Option(builder, 30, id, name);
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();

        // Order
        builder.OpenElement(31, "section");
        builder.AddAttribute(32, "class", "card");
        builder.AddMarkupContent(33, "<h3>Order</h3>");
        TextField(builder, 34, "Bill number prefix", _settings.NumberPrefix, v => _settings.NumberPrefix = v, "4");
        if (company.BillType == "TaxInvoice")
        {
            // The tax-inclusive rate switch is offered only to TaxInvoice shops, but its stored
            // value is kept and saved for the other types too.
            CheckField(builder, 35, " Item rates include GST", _settings.PricesIncludeTax, v => _settings.PricesIncludeTax = v);
        }
        CheckField(builder, 36, " Round the total to the rupee", _settings.RoundOff, v => _settings.RoundOff = v);
        CheckField(builder, 37, " Allow discount", _settings.DiscountEnabled, v => _settings.DiscountEnabled = v);
        CheckField(builder, 38, " Maintain stock", _settings.StockEnabled, v => _settings.StockEnabled = v);
        if (_settings.StockEnabled)
        {
            // Shown only while stock is maintained. Unticking Maintain stock hides it without
            // clearing AllowNegativeStock.
            CheckField(builder, 39, " Sell even when stock is short", _settings.AllowNegativeStock, v => _settings.AllowNegativeStock = v);
        }
        builder.CloseElement();

        // Screen lock
        if (!_isNew)
        {
            builder.OpenElement(40, "section");
            builder.AddAttribute(41, "class", "card");
            builder.AddMarkupContent(42, "<h3>Screen lock</h3>");
            builder.OpenElement(43, "p");
            builder.AddAttribute(44, "class", "small muted");
            builder.AddContent(45, _hasPin ? "A PIN is set. Enter a new one to change it." : "Optional: a PIN asked when the app opens or is locked.");
            builder.CloseElement();
            builder.OpenElement(46, "label");
            builder.AddContent(47, "PIN (4 to 6 digits)");
            builder.OpenElement(48, "input");
            builder.AddAttribute(49, "type", "password");
            builder.AddAttribute(50, "inputmode", "numeric");
            builder.AddAttribute(51, "maxlength", "6");
            builder.AddAttribute(52, "autocomplete", "off");
            builder.AddAttribute(53, "value", BindConverter.FormatValue(_pin));
            builder.AddAttribute(54, "onchange", EventCallback.Factory.CreateBinder(this, (string? v) => _pin = v!, _pin));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(55, "div");
            builder.AddAttribute(56, "class", "row end");
            if (_hasPin)
            {
                // Remove PIN is offered only when a PIN is stored, so RemovePin is never reachable
                // on a shop without one.
                Button(builder, 57, "btn danger", RemovePin, "Remove PIN");
            }
            Button(builder, 58, "btn", SetPin, "Save PIN");
            builder.CloseElement();
            builder.CloseElement();
        }

        if (!_isNew)
        {
            builder.OpenComponent<UpiSetup>(59);
            builder.CloseComponent();
        }

        // Print and share
        builder.OpenElement(60, "section");
        builder.AddAttribute(61, "class", "card");
        builder.AddMarkupContent(62, "<h3>Print and share</h3>");
        builder.OpenElement(63, "label");
        builder.AddContent(64, "Bill paper");
        builder.OpenElement(65, "select");
        builder.AddAttribute(66, "value", BindConverter.FormatValue(_settings.Paper));
        builder.AddAttribute(67, "onchange", EventCallback.Factory.CreateBinder(this, (string? v) => _settings.Paper = v, _settings.Paper));
        builder.SetUpdatesAttributeName("value");
        foreach (var paper in PrintPaper.All)
        {
            Option(builder, 68, paper.Code, paper.Title);
        }
        builder.CloseElement();
        builder.CloseElement();
        // BillPaper() is re-evaluated on each render, after the paper binder has changed Paper, so
        // this printer choice tracks the selected paper.
        if (_settings.BillPaper().IsRoll)
        {
            builder.OpenElement(69, "label");
            builder.AddContent(70, "Receipt printer, direct without a print window");
            builder.OpenElement(71, "select");
            builder.AddAttribute(72, "value", BindConverter.FormatValue(_settings.ThermalPrinter));
            builder.AddAttribute(73, "onchange", EventCallback.Factory.CreateBinder(this, (string? v) => _settings.ThermalPrinter = v, _settings.ThermalPrinter));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(74, "option");
            // The None option has an empty value and is listed ahead of the printers found at
            // load.
            builder.AddAttribute(75, "value");
            builder.AddContent(76, "None (use the print window)");
            builder.CloseElement();
            foreach (var printer in _printers)
            {
                Option(builder, 77, printer, printer);
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.OpenElement(78, "div");
        builder.AddAttribute(79, "class", "row end");
        Button(builder, 80, "btn", TestPrint, "Print a test bill");
        builder.CloseElement();
        CheckField(builder, 81, " Print every bill on save", _settings.PrintOnSave, v => _settings.PrintOnSave = v);
        TextField(builder, 82, "Footer line", _settings.Footer, v => _settings.Footer = v);
        TextField(builder, 83, "PDF folder (empty = Documents\\Mini Billing)", _settings.PdfFolder, v => _settings.PdfFolder = v);
        TextField(builder, 84, "WhatsApp message (uses no, total, shop in braces)", _settings.WhatsAppMessage, v => _settings.WhatsAppMessage = v);
        builder.CloseElement();

        builder.CloseElement();

        builder.OpenElement(85, "div");
        builder.AddAttribute(86, "class", "row end");
        // The same handler serves both cases; only the caption and Save's post-save navigation
        // depend on _isNew.
        Button(builder, 87, "btn primary", Save, _isNew ? "Start billing" : "Save settings");
        builder.CloseElement();

        builder.CloseElement();
    }

    /// <summary>
    /// Opens a region at the caller's sequence number, so the inner numbers restart at 0 without
    /// clashing with the page's own numbers or with other helper calls. The setter receives the
    /// string from the change event, and the box shows the given value on each render. maxlength is
    /// emitted only when a limit is given.
    /// </summary>
    private void TextField(RenderTreeBuilder builder, int sequence, string caption, string? value, Action<string?> setter, string? maxLength = null)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddContent(1, caption);
        builder.OpenElement(2, "input");
        if (maxLength is not null)
        {
            builder.AddAttribute(3, "maxlength", maxLength);
        }
        builder.AddAttribute(4, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Uses the same region scheme as TextField but binds through checked instead of value. The
    /// caption follows the input inside the label, which is why callers pass captions starting with
    /// a space.
    /// </summary>
    private void CheckField(RenderTreeBuilder builder, int sequence, string caption, bool value, Action<bool> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "label");
        builder.AddAttribute(1, "class", "check");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "type", "checkbox");
        builder.AddAttribute(4, "checked", BindConverter.FormatValue(value));
        builder.AddAttribute(5, "onchange", EventCallback.Factory.CreateBinder(this, setter, value));
        builder.SetUpdatesAttributeName("checked");
        builder.CloseElement();
        builder.AddContent(6, caption);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// Static because it binds no events. The value is typed as object, so state ids and paper
    /// codes alike become the option's value attribute.
    /// </summary>
    private static void Option(RenderTreeBuilder builder, int sequence, object? value, string? text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "option");
        builder.AddAttribute(1, "value", value);
        builder.AddContent(2, text);
        builder.CloseElement();
        builder.CloseRegion();
    }

    /// <summary>
    /// type=button keeps the button from submitting a surrounding form. Because the callback is
    /// created against this component, the page re-renders when onClick's task completes, picking
    /// up changed flags such as _hasPin.
    /// </summary>
    private void Button(RenderTreeBuilder builder, int sequence, string cssClass, Func<Task> onClick, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", cssClass);
        builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
        builder.AddContent(4, text);
        builder.CloseElement();
        builder.CloseRegion();
    }
}
