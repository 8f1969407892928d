/*
 * Creates or edits one record of an entity kind chosen by the route Key; the kind's definition
 * comes from Registry.Find, and edit mode is on exactly when the route supplies Id.
 * OnParametersSetAsync resolves the definition and calls LoadAsync, which either fetches the
 * record into an editable JsonObject copy or seeds a fresh object with field defaults.
 * BuildRenderTree shows an unknown-screen, loading or error state, or else hands the shared _model
 * and _invalid objects to DynamicForm for editing. SaveAsync checks required fields, sends _model
 * to the definition's Create or Update call, and on success navigates away with history
 * replacement.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Entities;

/// <summary>
/// The int constraint means Id is only bound on the edit route; on the new route it stays null, so
/// IsEdit is false.
/// </summary>
[Route("/m/{Key}/new")]
[Route("/m/{Key}/{Id:int}/edit")]
public class EntityForm : ComponentBase
{
    [Parameter] public string Key { get; set; } = "";
    [Parameter] public int? Id { get; set; }
    [Inject] ToastService Toasts { get; set; } = default!;
    [Inject] NavigationManager Nav { get; set; } = default!;
    [Inject] EntityRegistry Registry { get; set; } = default!;

    private EntityDef? _def;
    private JsonElement? _record;                       // original record in edit mode
    private JsonObject _model = new();                   // fields being edited
    private readonly HashSet<string> _invalid = new();   // fields flagged by a failed save
    /// <summary>
    /// _loading starts true so a known key shows the skeleton until the first LoadAsync completes.
    /// </summary>
    private bool _loading = true, _saving;
    /// <summary>
    /// _error replaces the whole form with an error state and retry, while _saveError appears as a
    /// banner above the buttons and keeps the form and its values.
    /// </summary>
    private string? _error, _saveError;

    private bool IsEdit => Id.HasValue;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        // The page title joins the mode word, a space and the definition title, so a missing
        // definition leaves just "Edit " or "New ".
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddContent(2, IsEdit ? "Edit" : "New");
            title.AddContent(3, " ");
            title.AddContent(4, _def?.Title);
        }));
        builder.CloseComponent();

        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "page");

        builder.OpenComponent<PageHeader>(7);
        builder.AddComponentParameter(8, "Title", IsEdit ? "Edit " + _def?.Title : "New " + _def?.Title);
        // Back targets match Cancel: the record's detail page when editing, the list when
        // creating.
        builder.AddComponentParameter(9, "BackHref", IsEdit ? $"/m/{Key}/{Id}" : $"/m/{Key}");
        builder.CloseComponent();

        // The unknown-key check comes first, because LoadAsync clears _loading for a missing
        // definition and the skeleton would otherwise never apply.
        if (_def is null)
        {
            builder.OpenComponent<States>(10);
            builder.AddComponentParameter(11, "Title", "Unknown screen");
            builder.AddComponentParameter(12, "IconName", "search");
            builder.CloseComponent();
        }
        else if (_loading)
        {
            builder.OpenComponent<States>(13);
            builder.AddComponentParameter(14, "Mode", "loading");
            builder.AddComponentParameter(15, "Rows", 5);
            builder.CloseComponent();
        }
        else if (_error is not null)
        {
            builder.OpenComponent<States>(16);
            builder.AddComponentParameter(17, "Mode", "error");
            builder.AddComponentParameter(18, "Message", _error);
            // Retry reruns only LoadAsync against the already resolved definition.
            builder.AddComponentParameter(19, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(20, "div");
            builder.AddAttribute(21, "class", "card pad");
            builder.OpenComponent<DynamicForm>(22);
            builder.AddComponentParameter(23, "Fields", _def.Fields);
            builder.AddComponentParameter(24, "Model", _model);
            builder.AddComponentParameter(25, "IsEdit", IsEdit);
            builder.AddComponentParameter(26, "Record", _record);
            // The same HashSet instance is passed on every render, so names SaveAsync adds or
            // clears are what DynamicForm sees.
            builder.AddComponentParameter(27, "Invalid", _invalid);
            builder.CloseComponent();
            builder.CloseElement();

            if (_saveError is not null)
            {
                builder.OpenElement(28, "div");
                builder.AddAttribute(29, "class", "banner err mt");
                builder.OpenComponent<Icon>(30);
                builder.AddComponentParameter(31, "Name", "alert");
                builder.CloseComponent();
                builder.OpenElement(32, "span");
                builder.AddContent(33, _saveError);
                builder.CloseElement();
                builder.CloseElement();
            }

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "sticky-actions");

            builder.OpenElement(36, "button");
            builder.AddAttribute(37, "class", "btn");
            builder.AddAttribute(38, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(39, "disabled", _saving);
            builder.AddContent(40, "Cancel");
            builder.CloseElement();

            builder.OpenElement(41, "button");
            builder.AddAttribute(42, "class", "btn btn-primary");
            builder.AddAttribute(43, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddAttribute(44, "disabled", _saving);
            if (_saving)
            {
                builder.AddMarkupContent(45, "<span class=\"spinner sm\"></span>");
            }
            else
            {
                builder.OpenComponent<Icon>(46);
                builder.AddComponentParameter(47, "Name", "check");
                builder.CloseComponent();
            }
            builder.OpenElement(48, "span");
            builder.AddContent(49, IsEdit ? "Save changes" : "Create");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }

        builder.CloseElement();
    }

    protected override async Task OnParametersSetAsync()
    {
        // No key or id guard here, so every parameter set resolves the definition again and
        // reloads, discarding unsaved edits.
        _def = Registry.Find(Key);
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _error = null;
        if (_def is null) { _loading = false; return; }
        _loading = true;

        if (IsEdit)
        {
            var res = await _def.Get(Id!.Value);
            // A failed fetch records the message and stops; _record and _model keep whatever they
            // held before.
            if (!res.Success) { _error = res.Error("Could not load this record."); _loading = false; return; }
            _record = res.Data;
            // Reparsing the raw JSON gives DynamicForm a mutable copy while _record keeps the
            // unchanged original; a root that is not an object falls back to an empty model.
            _model = JsonNode.Parse(res.Data.GetRawText()) as JsonObject ?? new JsonObject();
        }
        else
        {
            _model = new JsonObject();
            // Only fields with a non-null Default are seeded; a default of any type other than
            // bool, int, string or decimal is stored as a null node, which the required check
            // later treats as missing.
            foreach (var f in _def.Fields.Where(f => f.Default is not null))
                _model[f.Name] = f.Default switch
                {
                    bool b => JsonValue.Create(b),
                    int i => JsonValue.Create(i),
                    string s => JsonValue.Create(s),
                    decimal m => JsonValue.Create(m),
                    _ => null,
                };
        }
        _loading = false;
    }

    private void Cancel() =>
        Nav.NavigateTo(IsEdit ? $"/m/{Key}/{Id}" : $"/m/{Key}", replace: true);

    private async Task SaveAsync()
    {
        // Re-entrant clicks are ignored while a save is in flight, in addition to the disabled
        // buttons.
        if (_def is null || _saving) return;
        _saveError = null;
        _invalid.Clear();

        // A required field fails when it is absent or null, or when it holds a string that is
        // empty or whitespace; for example "  " fails, while 0 or false pass because they are not
        // string values.
        foreach (var f in _def.Fields.Where(f => f.Required))
            if (_model[f.Name] is not { } node || (node is JsonValue v && v.TryGetValue(out string? s) && string.IsNullOrWhiteSpace(s)))
                _invalid.Add(f.Name);

        if (_invalid.Count > 0)
        {
            // Labels are listed in field-definition order, e.g. "Please fill: Name, Email", not in
            // the order they were found.
            var names = string.Join(", ", _def.Fields.Where(f => _invalid.Contains(f.Name)).Select(f => f.Label));
            _saveError = "Please fill: " + names;
            return;
        }

        _saving = true;
        try
        {
            ApiResult<JsonElement> res = IsEdit
                ? await _def.Update!(Id!.Value, _model)
                : await _def.Create!(_model);

            if (!res.Success) { _saveError = res.Error("Could not save."); return; }

            Toasts.Success(IsEdit ? $"{_def.Title} updated" : $"{_def.Title} created");
            // When editing, the route Id is reused; when creating, the id is read from the
            // response's "id" property.
            var newId = IsEdit ? Id : J.Int(res.Data, "id");
            // A positive id goes to that record's page, e.g. 42 gives /m/{Key}/42, otherwise to
            // the list; replace keeps the form out of history.
            Nav.NavigateTo(newId is > 0 ? $"/m/{Key}/{newId}" : $"/m/{Key}", replace: true);
        }
        catch (JsonException ex)
        {
            _saveError = "Some values are invalid: " + ex.Message;
        }
        catch (Exception ex)
        {
            _saveError = "Unexpected error: " + ex.Message;
        }
        finally
        {
            // This also runs after the early return on a failed result, so the buttons are always
            // re-enabled.
            _saving = false;
        }
    }
}
