/*
 * Lists customers that match a search text and edits one of them in a side form beside the table.
 * The search text comes from the q query parameter or from the search box on each keystroke, and
 * either way Load asks CustomerService for the matching list and replaces _items. _edit holds the
 * customer the form shows and is null while the form is closed; _confirmRemove holds the first tap
 * of the two-step remove. Save and Remove reload the list after the service call whether it worked
 * or not, and report the outcome through UiState.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.MiniBilling.Components.Shared;
using GalvoTro.Accounting.MiniBilling.Core;
using GalvoTro.Accounting.MiniBilling.Services;

namespace GalvoTro.Accounting.MiniBilling.Components.Pages;

[Route("/customers")]
public class Customers : ComponentBase
{
    [Inject] private CustomerService Service { get; set; } = default!;
    [Inject] private UiState Ui { get; set; } = default!;
    /// <summary>
    /// Bound from ?q= in the address, so a link such as /customers?q=98 opens with that search
    /// already applied.
    /// </summary>
    [SupplyParameterFromQuery(Name = "q")] private string? Query { get; set; }

    private List<Customer> _items = new();
    private string _search = "";
    private Customer? _edit;
    /// <summary>
    /// True after the first tap on Remove; New and Edit both reset it, so opening another customer
    /// starts at the plain Remove label.
    /// </summary>
    private bool _confirmRemove;

    protected override Task OnParametersSetAsync()
    {
        // An empty or missing q does not clear _search; only a non-empty q replaces the text
        // already in the box.
        if (Query is { Length: > 0 })
        {
            _search = Query;
        }
        // The list loads on every parameter set, including the first, so the table fills without
        // any typing.
        return Load();
    }

    private async Task Load() => _items = await Service.SearchAsync(_search);

    private async Task Search(ChangeEventArgs e)
    {
        // Runs on oninput, so each keystroke reloads the list; a null event value is treated as an
        // empty search.
        _search = e.Value?.ToString() ?? "";
        await Load();
    }

    private void New()
    {
        // Opening New replaces any customer being edited; unsaved typing on that one stays in its
        // listed object until the next Load.
        _edit = new Customer();
        _confirmRemove = false;
    }

    private void Edit(Customer c)
    {
        // The form binds straight to the listed object, so typed changes show in the table at
        // once. Close reloads, so changes left unsaved go from the table.
        _edit = c;            // the system CASH customer has no Edit button
        _confirmRemove = false;
    }

    private async Task Close()
    {
        // _confirmRemove is left as it is here; New and Edit reset it before the form can show
        // again.
        _edit = null;
        await Load();
    }

    private async Task Save()
    {
        try
        {
            // _edit is not null here, because the form whose submit calls this method renders only
            // while _edit is set.
            await Service.SaveAsync(_edit!);
            // Only a successful save closes the form; when SaveAsync throws, _edit stays, so the
            // typed values remain on screen next to the error message.
            _edit = null;
            Ui.Show("Customer saved.");
        }
        catch (Exception ex)
        {
            Ui.Error(ex.Message);
        }
        await Load();
    }

    private async Task Remove()
    {
        // The first call only arms the confirmation, and the next render relabels the button
        // Confirm remove; the second call deletes.
        if (!_confirmRemove)
        {
            _confirmRemove = true;   // two taps, so a stray click cannot remove a customer
            return;
        }
        try
        {
            await Service.DeleteAsync(_edit!.Id);
            _edit = null;
            Ui.Show("Customer removed.");
        }
        catch (Exception ex)
        {
            // After a failed delete _confirmRemove stays true, so the next tap tries the delete
            // again without asking twice.
            Ui.Error(ex.Message);
        }
        await Load();
    }

    /// <summary>
    /// Sequence numbers are fixed by source position, and the loops below reuse theirs for every
    /// row so the renderer can diff each pass against the last; rows carry no key, so they are
    /// matched by position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // toolbar: search box and "New customer"
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "toolbar");
        builder.OpenElement(2, "input");
        builder.AddAttribute(3, "class", "search");
        builder.AddAttribute(4, "placeholder", "Search name or mobile");
        builder.AddAttribute(5, "value", _search);
        builder.AddAttribute(6, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, Search));
        builder.CloseElement();
        builder.AddMarkupContent(7, "\n    ");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "right");
        builder.OpenElement(10, "button");
        builder.AddAttribute(11, "type", "button");
        builder.AddAttribute(12, "class", "btn primary");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, New));
        builder.OpenComponent<Icon>(14);
        builder.AddComponentParameter(15, "Name", "plus");
        builder.CloseComponent();
        builder.AddContent(16, "New customer");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(17, "\n\n");

        builder.OpenElement(18, "div");
        builder.AddAttribute(19, "class", "split");

        // customer list
        builder.OpenElement(20, "section");
        builder.AddAttribute(21, "class", "card table-card grow");
        builder.OpenElement(22, "table");
        builder.AddMarkupContent(23, "<thead><tr><th>Name</th><th>Mobile</th><th>GSTIN</th><th></th></tr></thead>\n            ");
        builder.OpenElement(24, "tbody");
        foreach (var customer in _items)
        {
            builder.OpenElement(25, "tr");
            builder.OpenElement(26, "td");
            builder.AddContent(27, customer.LegalName);
            builder.CloseElement();
            builder.OpenElement(28, "td");
            builder.AddContent(29, customer.Phone);
            builder.CloseElement();
            builder.OpenElement(30, "td");
            builder.AddContent(31, customer.Gstin);
            builder.CloseElement();
            builder.AddMarkupContent(32, "\n                        ");
            builder.OpenElement(33, "td");
            builder.AddAttribute(34, "class", "num");
            if (customer.CustomerCode != "CASH")
            {
                builder.OpenElement(35, "button");
                builder.AddAttribute(36, "type", "button");
                builder.AddAttribute(37, "class", "link");
                // The lambda captures this iteration's customer, so each button edits its own row
                // and not the last one in the loop.
                builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Edit(customer)));
                builder.AddContent(39, "Edit");
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();

        // edit form
        if (_edit != null)
        {
            builder.OpenElement(40, "form");
            builder.AddAttribute(41, "class", "card aside");
            // Only the Save button in the markup below is of type submit; Close and Remove are
            // type button, so pressing them never triggers Save.
            builder.AddAttribute(42, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Save));
            builder.OpenElement(43, "h3");
            // A customer with Id 0 is treated as not yet saved: it gets this heading and, further
            // down, no Remove button.
            builder.AddContent(44, _edit.Id == 0 ? "New customer" : "Edit customer");
            builder.CloseElement();
            builder.AddMarkupContent(45, "\n            ");

            builder.OpenElement(46, "label");
            builder.AddContent(47, "Name");
            builder.OpenElement(48, "input");
            builder.AddAttribute(49, "value", BindConverter.FormatValue(_edit.LegalName));
            // The binder writes to _edit on change, when the field is committed, not on each
            // keystroke; SetUpdatesAttributeName tells the renderer that the browser itself
            // changes value, so diffing does not overwrite the typed text.
            builder.AddAttribute(50, "onchange", EventCallback.Factory.CreateBinder(this, value => _edit!.LegalName = value, _edit.LegalName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(51, "\n            ");

            builder.OpenElement(52, "label");
            builder.AddContent(53, "Mobile");
            builder.OpenElement(54, "input");
            builder.AddAttribute(55, "value", BindConverter.FormatValue(_edit.Phone));
            builder.AddAttribute(56, "onchange", EventCallback.Factory.CreateBinder(this, value => _edit!.Phone = value, _edit.Phone));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(57, "\n            ");

            builder.OpenElement(58, "label");
            builder.AddContent(59, "Address (optional)");
            builder.OpenElement(60, "input");
            builder.AddAttribute(61, "value", BindConverter.FormatValue(_edit.Address));
            builder.AddAttribute(62, "onchange", EventCallback.Factory.CreateBinder(this, value => _edit!.Address = value, _edit.Address));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(63, "\n            ");

            builder.OpenElement(64, "label");
            builder.AddContent(65, "GSTIN (optional)");
            builder.OpenElement(66, "input");
            builder.AddAttribute(67, "maxlength", "15");
            builder.AddAttribute(68, "value", BindConverter.FormatValue(_edit.Gstin));
            builder.AddAttribute(69, "onchange", EventCallback.Factory.CreateBinder(this, value => _edit!.Gstin = value, _edit.Gstin));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(70, "\n            ");

            builder.OpenElement(71, "label");
            builder.AddMarkupContent(72, "State (for another state's customer)\n                ");
            builder.OpenElement(73, "select");
            builder.AddAttribute(74, "value", BindConverter.FormatValue(_edit.StateId));
            // Binding as int? lets the empty first option map to null, which the label calls same
            // as shop, while each listed option sends its code.
            builder.AddAttribute(75, "onchange", EventCallback.Factory.CreateBinder(this, (int? value) => _edit!.StateId = value, _edit.StateId));
            builder.SetUpdatesAttributeName("value");
            builder.OpenElement(76, "option");
            builder.AddAttribute(77, "value");
            builder.AddContent(78, "Same as shop");
            builder.CloseElement();
            foreach (var (code, name) in GstStates.All)
            {
                builder.OpenElement(79, "option");
                builder.AddAttribute(80, "value", code);
                builder.AddContent(81, name);
                builder.CloseElement();
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(82, "\n            ");

            builder.OpenElement(83, "div");
            builder.AddAttribute(84, "class", "row end");
            if (_edit.Id != 0)
            {
                builder.OpenElement(85, "button");
                builder.AddAttribute(86, "type", "button");
                builder.AddAttribute(87, "class", "btn danger");
                builder.AddAttribute(88, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Remove));
                builder.AddContent(89, _confirmRemove ? "Confirm remove" : "Remove");
                builder.CloseElement();
            }
            builder.OpenElement(90, "button");
            builder.AddAttribute(91, "type", "button");
            builder.AddAttribute(92, "class", "btn");
            builder.AddAttribute(93, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddContent(94, "Close");
            builder.CloseElement();
            builder.AddMarkupContent(95, "\n                ");
            builder.AddMarkupContent(96, "<button type=\"submit\" class=\"btn primary\">Save</button>");
            builder.CloseElement();
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
