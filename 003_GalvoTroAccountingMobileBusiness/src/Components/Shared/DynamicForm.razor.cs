/*
 * Renders a list of field definitions as a form grid bound directly to a shared JsonObject. Each
 * field reads its current value from Model under its Name and writes edits straight back into that
 * same object. The render loop picks markup per FieldType, emits a section heading when the
 * section changes, adds the invalid class for names listed in Invalid, and disables fields flagged
 * LockOnEdit while IsEdit is true. Change handlers go through the Set helpers, which normalise
 * input: blank text becomes a JSON null, numbers are parsed invariantly, and booleans are stored
 * as true or false. No change event is raised to the parent; the parent sees edits only because it
 * holds the same Model instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;

public class DynamicForm : ComponentBase
{
    /// <summary>
    /// Rendered in list order; each Name is the key into both Model and Invalid, so two definitions
    /// with the same Name read and write the same entry.
    /// </summary>
    [Parameter, EditorRequired] public List<FieldDef> Fields { get; set; } = new();
    /// <summary>
    /// Edited in place: every setter assigns Model[f.Name], adding the key if absent, and a cleared
    /// field keeps its key with a null value rather than being removed.
    /// </summary>
    [Parameter, EditorRequired] public JsonObject Model { get; set; } = new();
    /// <summary>
    /// Only membership is checked; a name here adds the invalid class (or sets the Invalid
    /// parameter of a lookup) but supplies no message text.
    /// </summary>
    [Parameter] public HashSet<string> Invalid { get; set; } = new();
    /// <summary>
    /// Combined with each field's LockOnEdit to set disabled, so those fields are editable when
    /// creating and read-only when editing.
    /// </summary>
    [Parameter] public bool IsEdit { get; set; }
    /// <summary>
    /// Source for lookup display text; while it is null, DisplayFor returns null for every field.
    /// </summary>
    [Parameter] public JsonElement? Record { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Holds the last heading emitted. Fields without a Section leave it unchanged, so sections
        // A, none, A produce one heading while A, B, A produce three.
        string? section = null;
        // Sequence numbers are fixed per source position, including those repeated inside the
        // loop, so Blazor's diff can match elements between renders.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "form-grid");
        foreach (var f in Fields)
        {
            if (f.Section is { } s && s != section)
            {
                section = s;
                builder.OpenElement(2, "div");
                builder.AddAttribute(3, "class", "form-section");
                builder.AddAttribute(4, "style", "grid-column:1/-1");
                builder.AddContent(5, s);
                builder.CloseElement();
            }
            var bad = Invalid.Contains(f.Name);
            var locked = IsEdit && f.LockOnEdit;
            // Empty when the field is valid, which leaves a trailing space in class strings such
            // as "input ".
            var badCls = bad ? "invalid" : "";
            switch (f.Type)
            {
                case FieldType.Toggle:
                    builder.OpenElement(6, "div");
                    builder.AddAttribute(7, "class", "switch-row");
                    builder.AddAttribute(8, "style", "grid-column:1/-1");
                    builder.OpenElement(9, "span");
                    builder.AddAttribute(10, "class", "bold");
                    builder.AddContent(11, f.Label);
                    builder.CloseElement();
                    builder.AddMarkupContent(12, "\n                ");
                    builder.OpenElement(13, "label");
                    builder.AddAttribute(14, "class", "switch");
                    builder.OpenElement(15, "input");
                    builder.AddAttribute(16, "type", "checkbox");
                    // Unchecked when the entry is missing, null or not a boolean.
                    builder.AddAttribute(17, "checked", GetBool(f));
                    builder.AddAttribute(18, "disabled", locked);
                    // SetBool stores true only when the event value is a boxed true; any other
                    // value stores false. Callbacks created with this as receiver re-render this
                    // component after the model changes.
                    builder.AddAttribute(19, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetBool(f, e.Value)));
                    builder.CloseElement();
                    builder.AddMarkupContent(20, "\n                    <span></span>");
                    builder.CloseElement();
                    builder.CloseElement();
                    break;

                case FieldType.Lookup:
                    builder.OpenComponent<LookupField>(21);
                    // Reading .Value requires a Lookup field to define Lookup; a null there throws
                    // during rendering.
                    builder.AddComponentParameter(22, "Kind", f.Lookup.Value);
                    builder.AddComponentParameter(23, "Label", f.Label);
                    builder.AddComponentParameter(24, "Required", f.Required);
                    builder.AddComponentParameter(25, "Invalid", bad);
                    builder.AddComponentParameter(26, "Disabled", locked);
                    builder.AddComponentParameter(27, "Hint", f.Hint);
                    // Null when the entry is missing or cannot be read as an int, and LookupField
                    // then receives null.
                    builder.AddComponentParameter(28, "Value", GetInt(f));
                    // Text for the current value comes from Record, since Model holds only the
                    // integer.
                    builder.AddComponentParameter(29, "Display", DisplayFor(f));
                    // A cleared lookup (null) writes a JSON null to the entry.
                    builder.AddComponentParameter(30, "ValueChanged", EventCallback.Factory.Create<int?>(this, v => SetInt(f, v)));
                    builder.CloseComponent();
                    break;

                case FieldType.Select:
                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "field");
                    builder.OpenElement(33, "label");
                    builder.AddContent(34, f.Label);
                    if (f.Required) builder.AddMarkupContent(35, "<span class=\"req\">*</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(36, "\n                ");
                    builder.OpenElement(37, "select");
                    builder.AddAttribute(38, "class", "select " + badCls);
                    builder.AddAttribute(39, "disabled", locked);
                    builder.AddAttribute(40, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetStr(f, e.Value?.ToString())));
                    builder.OpenElement(41, "option");
                    // The blank option carries an empty value, which SetStr turns into null when
                    // it is chosen.
                    builder.AddAttribute(42, "value");
                    // Preselected when the entry is missing, null or empty, so an unset field
                    // shows the prompt.
                    builder.AddAttribute(43, "selected", string.IsNullOrEmpty(GetStr(f)));
                    builder.AddMarkupContent(44, "— Select —");
                    builder.CloseElement();
                    // A null Options list renders only the blank option.
                    foreach (var opt in f.Options ?? Array.Empty<string>())
                    {
                        builder.OpenElement(45, "option");
                        builder.AddAttribute(46, "value", opt);
                        // Exact ordinal comparison; a stored value absent from Options marks no
                        // option as selected, and the blank option is not selected either because
                        // the value is not empty.
                        builder.AddAttribute(47, "selected", GetStr(f) == opt);
                        builder.AddContent(48, opt);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    if (!string.IsNullOrEmpty(f.Hint))
                    {
                        builder.OpenElement(49, "span");
                        builder.AddAttribute(50, "class", "hint");
                        builder.AddContent(51, f.Hint);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;

                case FieldType.Multiline:
                    builder.OpenElement(52, "div");
                    builder.AddAttribute(53, "class", "field");
                    builder.AddAttribute(54, "style", "grid-column:1/-1");
                    builder.OpenElement(55, "label");
                    builder.AddContent(56, f.Label);
                    if (f.Required) builder.AddMarkupContent(57, "<span class=\"req\">*</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(58, "\n                ");
                    builder.OpenElement(59, "textarea");
                    builder.AddAttribute(60, "class", "textarea " + badCls);
                    builder.AddAttribute(61, "disabled", locked);
                    builder.AddAttribute(62, "value", GetStr(f));
                    builder.AddAttribute(63, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetStr(f, e.Value?.ToString())));
                    builder.CloseElement();
                    builder.CloseElement();
                    break;

                case FieldType.Date:
                    builder.OpenElement(64, "div");
                    builder.AddAttribute(65, "class", "field");
                    builder.OpenElement(66, "label");
                    builder.AddContent(67, f.Label);
                    if (f.Required) builder.AddMarkupContent(68, "<span class=\"req\">*</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(69, "\n                ");
                    builder.OpenElement(70, "input");
                    builder.AddAttribute(71, "type", "date");
                    builder.AddAttribute(72, "class", "input " + badCls);
                    builder.AddAttribute(73, "disabled", locked);
                    // GetStr cuts date values to ten characters, the yyyy-MM-dd form a date input
                    // accepts.
                    builder.AddAttribute(74, "value", GetStr(f));
                    builder.AddAttribute(75, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetStr(f, e.Value?.ToString())));
                    builder.CloseElement();
                    if (!string.IsNullOrEmpty(f.Hint))
                    {
                        builder.OpenElement(76, "span");
                        builder.AddAttribute(77, "class", "hint");
                        builder.AddContent(78, f.Hint);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;

                case FieldType.Number:
                case FieldType.Money:
                case FieldType.Int:
                    builder.OpenElement(79, "div");
                    builder.AddAttribute(80, "class", "field");
                    builder.OpenElement(81, "label");
                    builder.AddContent(82, f.Label);
                    if (f.Required) builder.AddMarkupContent(83, "<span class=\"req\">*</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(84, "\n                ");
                    builder.OpenElement(85, "input");
                    builder.AddAttribute(86, "class", "input " + badCls);
                    // Int fields get a numeric keypad hint and Number and Money a decimal one; no
                    // type attribute is set, so the input stays text and parsing is left to
                    // SetNum.
                    builder.AddAttribute(87, "inputmode", f.Type == FieldType.Int ? "numeric" : "decimal");
                    builder.AddAttribute(88, "disabled", locked);
                    builder.AddAttribute(89, "value", GetStr(f));
                    builder.AddAttribute(90, "placeholder", f.Placeholder ?? "0");
                    // Blank or unparsable text clears the entry instead of keeping the last good
                    // number.
                    builder.AddAttribute(91, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetNum(f, e.Value?.ToString())));
                    builder.CloseElement();
                    if (!string.IsNullOrEmpty(f.Hint))
                    {
                        builder.OpenElement(92, "span");
                        builder.AddAttribute(93, "class", "hint");
                        builder.AddContent(94, f.Hint);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;

                default:
                    builder.OpenElement(95, "div");
                    builder.AddAttribute(96, "class", "field");
                    builder.OpenElement(97, "label");
                    builder.AddContent(98, f.Label);
                    if (f.Required) builder.AddMarkupContent(99, "<span class=\"req\">*</span>");
                    builder.CloseElement();
                    builder.AddMarkupContent(100, "\n                ");
                    builder.OpenElement(101, "input");
                    builder.AddAttribute(102, "class", "input " + badCls);
                    // Email and Phone get matching input types; every other type, including any
                    // FieldType without its own case above, renders as plain text.
                    builder.AddAttribute(103, "type", f.Type == FieldType.Email ? "email" : f.Type == FieldType.Phone ? "tel" : "text");
                    builder.AddAttribute(104, "autocapitalize", f.Type == FieldType.Email ? "none" : "sentences");
                    builder.AddAttribute(105, "disabled", locked);
                    builder.AddAttribute(106, "value", GetStr(f));
                    builder.AddAttribute(107, "placeholder", f.Placeholder);
                    builder.AddAttribute(108, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, e => SetStr(f, e.Value?.ToString())));
                    builder.CloseElement();
                    if (!string.IsNullOrEmpty(f.Hint))
                    {
                        builder.OpenElement(109, "span");
                        builder.AddAttribute(110, "class", "hint");
                        builder.AddContent(111, f.Hint);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                    break;
            }
        }
        builder.CloseElement();
    }

    private string GetStr(FieldDef f)
    {
        // A missing key or JSON null yields an empty string; numbers come back as their text.
        var v = Model[f.Name]?.ToString() ?? "";
        // A stored timestamp with a time part is cut to its first ten characters; shorter strings
        // pass through unchanged.
        return f.Type == FieldType.Date && v.Length >= 10 ? v[..10] : v;
    }
    private bool GetBool(FieldDef f) => Model[f.Name] is JsonValue jv && jv.TryGetValue<bool>(out var b) && b;
    private int? GetInt(FieldDef f) => Model[f.Name] is JsonValue jv && jv.TryGetValue<int>(out var i) ? i : null;
    /// <summary>
    /// When both Record and DisplayProp are present, the text comes from J.Str for that property;
    /// otherwise the result is null.
    /// </summary>
    private string? DisplayFor(FieldDef f) => Record is { } r && f.DisplayProp is not null ? J.Str(r, f.DisplayProp) : null;

    /// <summary>
    /// Trims surrounding whitespace, and empty or whitespace-only input stores a JSON null: "  abc
    /// " becomes "abc" and "   " becomes null.
    /// </summary>
    private void SetStr(FieldDef f, string? v) => Model[f.Name] = string.IsNullOrWhiteSpace(v) ? null : JsonValue.Create(v!.Trim());
    private void SetBool(FieldDef f, object? v) => Model[f.Name] = JsonValue.Create((v is true));
    private void SetInt(FieldDef f, int? v) => Model[f.Name] = v is null ? null : JsonValue.Create(v.Value);
    private void SetNum(FieldDef f, string? v)
    {
        if (string.IsNullOrWhiteSpace(v)) { Model[f.Name] = null; return; }
        // Commas are dropped as grouping before parsing with the invariant culture, so "1,234.50"
        // gives 1234.50 and "1,5" gives 15; NumberStyles.Any also accepts signs, exponents and
        // currency symbols.
        if (!decimal.TryParse(v.Replace(",", "").Trim(), NumberStyles.Any, CultureInfo.InvariantCulture, out var d)) { Model[f.Name] = null; return; }
        // Int fields round with the default banker's rounding, so 2.5 becomes 2 and 3.5 becomes 4.
        // A value outside the int range clears the field, like text that fails to parse.
        if (f.Type == FieldType.Int && (decimal.Round(d) > int.MaxValue || decimal.Round(d) < int.MinValue)) { Model[f.Name] = null; return; }
        // Number and Money keep the parsed decimal with the scale as typed, so "1234.50" is stored
        // as 1234.50.
        Model[f.Name] = f.Type == FieldType.Int ? JsonValue.Create((int)decimal.Round(d)) : JsonValue.Create(d);
    }
}
