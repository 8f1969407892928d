/*
 * Shows every subsection the page declares for one parent record and lets the user add, edit,
 * delete or run actions on its items through one shared sheet. When ParentId changes,
 * OnParametersSetAsync loads all sections at once through LoadAsync, and each section's items are
 * kept as raw JSON under its Key. Adding or tapping an item calls Start, which builds a JsonObject
 * model that DynamicForm edits in place. SaveAsync, DeleteAsync and RunActionAsync pass that
 * record to the section's delegates and, on success, close the sheet and reload only that section.
 * Only one record is open at a time, so _current, _model, _editId and the busy flags all describe
 * whatever the sheet is showing.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared
{
    /// <summary>
    /// Renders whatever subsections the page declared — lists, add/edit sheets, delete and
    /// any item actions. Adding a subsection is one line of data; the tap-through, the
    /// editors, the API calls all come from here.
    /// </summary>
    public partial class SubSections : ComponentBase
    {
        /// <summary>
        /// Every section delegate receives this id, and any change to it triggers a fresh load of
        /// all sections.
        /// </summary>
        [Parameter, EditorRequired] public int ParentId { get; set; }
        [Parameter, EditorRequired] public List<SubDef> Sections { get; set; } = new();

        [Inject] private IProductMediaHttpService Media { get; set; } = default!;
        [Inject] private DialogService Dialogs { get; set; } = default!;
        [Inject] private ToastService Toasts { get; set; } = default!;

        /// <summary>
        /// Keyed by SubDef.Key. A missing key means the section is still loading and gets a
        /// skeleton, while an empty list means it has loaded.
        /// </summary>
        private readonly Dictionary<string, List<JsonElement>> _items = new();
        /// <summary>
        /// Holds an entry only when a section's last load failed. LoadAsync removes the entry
        /// before each new fetch.
        /// </summary>
        private readonly Dictionary<string, string?> _errors = new();

        // The editor. The record is held as a JsonObject that the editor's controls edit directly.
        private bool _open;
        /// <summary>
        /// Set during save, delete and item actions. It disables the sheet's buttons and makes
        /// SaveAsync ignore a second tap.
        /// </summary>
        private bool _saving;
        private bool _uploading;
        private SubDef? _current;
        private JsonObject? _model;
        /// <summary>
        /// The record the sheet was opened with, passed to DynamicForm as Record. It is null when
        /// adding.
        /// </summary>
        private JsonElement? _record;
        /// <summary>
        /// Null means add mode. The value decides between Create and Update, sets the sheet title,
        /// and controls whether Delete and item actions appear.
        /// </summary>
        private int? _editId;
        private string? _error;
        /// <summary>
        /// Names of required fields that were empty at the last save attempt. DynamicForm receives
        /// the set so it can mark them.
        /// </summary>
        private readonly HashSet<string> _invalid = new();

        /// <summary>
        /// Starts at -1 so the first parameter set loads for any other ParentId.
        /// </summary>
        private int _loadedFor = -1;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            foreach (var sec in Sections)
            {
                var items = _items.GetValueOrDefault(sec.Key);
                // Needs a Create delegate. A Single section may add only while it has no items, so
                // one existing item hides the button. A section still loading (items null) still
                // offers Add.
                var canAdd = sec.Create != null && (!sec.Single || !(items != null && items.Count > 0));

                builder.OpenElement(0, "div");
                builder.AddAttribute(1, "class", "section-title");
                builder.OpenElement(2, "span");
                builder.AddContent(3, sec.Title);
                // The count appears only after loading, for example " (3)".
                builder.AddContent(4, items != null ? $" ({items.Count})" : "");
                builder.CloseElement();
                if (canAdd)
                {
                    builder.OpenElement(5, "button");
                    builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AddAsync(sec)));
                    builder.AddContent(7, "+ Add");
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Order matters here. The loading state comes first, and the error test comes
                // before the empty test because a failed load stores an empty list.
                if (items == null)
                {
                    builder.AddMarkupContent(8, "<div class=\"skeleton\" style=\"height:64px\"></div>");
                }
                else if (_errors.TryGetValue(sec.Key, out var error))
                {
                    builder.OpenElement(9, "div");
                    builder.AddAttribute(10, "class", "banner warn");
                    builder.OpenComponent<Icon>(11);
                    builder.AddComponentParameter(12, "Name", "alert");
                    builder.CloseComponent();
                    builder.OpenElement(13, "span");
                    builder.AddContent(14, error);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                else if (items.Count == 0)
                {
                    builder.OpenElement(15, "div");
                    builder.AddAttribute(16, "class", "card pad muted small");
                    builder.AddContent(17, "Nothing added yet.");
                    builder.AddContent(18, canAdd ? " Tap + Add to create one." : "");
                    builder.CloseElement();
                }
                else
                {
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "card list");
                    foreach (var it in items)
                    {
                        // Depends only on the section. Untappable rows still get a click handler,
                        // but OpenAsync returns at once for them.
                        var tappable = sec.Update != null || sec.Delete != null || sec.ItemActions.Count > 0;
                        builder.OpenElement(21, "button");
                        builder.AddAttribute(22, "class", "list-item");
                        builder.AddAttribute(23, "style", tappable ? "" : "cursor:default");
                        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenAsync(sec, it)));
                        builder.OpenElement(25, "span");
                        builder.AddAttribute(26, "class", "li-body");
                        builder.OpenElement(27, "span");
                        builder.AddAttribute(28, "class", "li-title");
                        builder.AddAttribute(29, "style", "display:block");
                        builder.AddContent(30, sec.ItemTitle(it));
                        builder.CloseElement();
                        var sub = sec.ItemSub(it);
                        if (!string.IsNullOrEmpty(sub))
                        {
                            builder.OpenElement(31, "span");
                            builder.AddAttribute(32, "class", "li-sub");
                            builder.AddAttribute(33, "style", "display:block");
                            builder.AddContent(34, sub);
                            builder.CloseElement();
                        }
                        builder.CloseElement();
                        var trail = sec.ItemTrail?.Invoke(it);
                        if (!string.IsNullOrEmpty(trail))
                        {
                            builder.OpenElement(35, "span");
                            builder.AddAttribute(36, "class", "li-trail");
                            builder.OpenElement(37, "span");
                            builder.AddAttribute(38, "class", "li-amount");
                            builder.AddContent(39, trail);
                            builder.CloseElement();
                            builder.CloseElement();
                        }
                        if (tappable)
                        {
                            builder.OpenComponent<Icon>(40);
                            builder.AddComponentParameter(41, "Name", "chevron-right");
                            builder.CloseComponent();
                        }
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }
            }

            // One Sheet serves every section and is rendered after all of them. Its content comes
            // from EditorContent.
            builder.OpenComponent<Sheet>(42);
            builder.AddComponentParameter(43, "Title",
                _current != null ? (_editId == null ? "Add — " + _current.Title : _current.Title) : "");
            builder.AddComponentParameter(44, "Open", _open);
            // Lets the Sheet close itself by writing its state back into _open.
            builder.AddComponentParameter(45, "OpenChanged", EventCallback.Factory.Create<bool>(this, value => _open = value));
            builder.AddAttribute(46, "ChildContent", (RenderFragment)EditorContent);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            if (_loadedFor == ParentId) return; // a re-render with the same parent doesn't refetch
            _loadedFor = ParentId;
            // All sections load concurrently, and each one re-renders on its own as soon as it
            // finishes.
            await Task.WhenAll(Sections.Select(LoadAsync));
        }

        private async Task LoadAsync(SubDef sec)
        {
            _errors.Remove(sec.Key);
            // Copied before the await so the check below can compare it with the current ParentId.
            var parent = ParentId;
            var r = await sec.List(parent);
            // A response for a parent that is no longer shown is discarded.
            if (parent != ParentId) return;
            // A failed response whose message is blank or literally "Success" shows a generic text
            // instead.
            if (!r.Success)
                _errors[sec.Key] = string.IsNullOrWhiteSpace(r.Message) || r.Message == "Success"
                    ? "Could not load this section." : r.Message;
            // A failure or null data still stores an empty list. That way items is not null, and
            // the render shows the error banner or the empty state rather than the skeleton.
            _items[sec.Key] = r.Success && r.Data != null ? r.Data : new List<JsonElement>();
            // InvokeAsync runs the re-render on the component's dispatcher.
            await InvokeAsync(StateHasChanged);
        }

        private void Start(SubDef sec, JsonElement? record, int? id)
        {
            _current = sec;
            _record = record;
            _editId = id;
            _error = null;
            _invalid.Clear();
            // Re-parses the record's raw text, so edits never touch the JsonElement. A record that
            // isn't a JSON object yields an empty model.
            _model = record.HasValue
                ? record.Value.GetRawText() is var t && System.Text.Json.Nodes.JsonNode.Parse(t) is JsonObject o ? o : new JsonObject()
                : new JsonObject();

            // Defaults apply only to new records. A default of any type other than bool, int,
            // string or decimal sets the field to JSON null.
            if (record == null)
                foreach (var f in sec.Fields.Where(f => f.Default != null))
                    _model[f.Name] = f.Default switch
                    {
                        bool b => JsonValue.Create(b),
                        int i => JsonValue.Create(i),
                        string s => JsonValue.Create(s),
                        decimal d => JsonValue.Create(d),
                        _ => null
                    };

            _open = true;
        }

        private Task AddAsync(SubDef sec) { Start(sec, null, null); return Task.CompletedTask; }

        private async Task OpenAsync(SubDef sec, JsonElement item)
        {
            // Applies the same rule as the row's tappable flag: a section with no Update, Delete
            // or actions ignores taps.
            if (sec.Update == null && sec.Delete == null && sec.ItemActions.Count == 0) return;
            // Reads the "id" property and falls back to 0 when it is absent.
            var id = J.Int(item, "id") ?? 0;

            // Prefer the single-record endpoint when there is one — the list often carries a
            // trimmed copy of the fields.
            var full = item;
            if (sec.GetOne != null)
            {
                var r = await sec.GetOne(ParentId, id);
                // If the full record cannot be fetched, the sheet stays closed and a toast reports
                // the error.
                if (!r.Success) { Toasts.Error(J.Error(r, "Could not load this record.")); return; }
                full = r.Data;
            }
            Start(sec, full, id);
        }

        /// <summary>
        /// "image" uploads go through the image endpoint and every other kind through the document
        /// endpoint. The returned string is stored as the model's "url", and errors appear in the
        /// sheet's banner.
        /// </summary>
        private async Task OnFileAsync(InputFileChangeEventArgs e)
        {
            if (_model == null || _current == null) return;
            _uploading = true;
            _error = null;
            try
            {
                var r = _current.UploadKind == "image"
                    ? await Media.UploadImageAsync(e.File)
                    : await Media.UploadDocumentAsync(e.File);
                if (!r.Success || string.IsNullOrWhiteSpace(r.Data))
                {
                    _error = J.Error(r, "Upload failed."); return;
                }
                _model["url"] = r.Data;
                // A document takes the picked file's name as its title only when "title" is
                // missing or null.
                if (_current.UploadKind == "document" && _model["title"] == null)
                    _model["title"] = e.File.Name;
            }
            catch (Exception ex) { _error = "Upload failed: " + ex.Message; }
            finally { _uploading = false; }
        }

        private async Task SaveAsync()
        {
            if (_current == null || _model == null || _saving) return;
            _error = null;
            _invalid.Clear();
            foreach (var f in _current.Fields.Where(f => f.Required))
            {
                var n = _model[f.Name];
                // A field passes when it is present and either is not a string or is a non-blank
                // string. For example, false or 0 count as filled, while null, "" or "  " do not.
                if (n != null && (n is not JsonValue jv || !jv.TryGetValue<string>(out var s) || !string.IsNullOrWhiteSpace(s))) continue;
                _invalid.Add(f.Name);
            }
            if (_invalid.Count > 0)
            {
                // Lists labels in field order, for example "Please fill: Name, Email".
                _error = "Please fill: " + string.Join(", ",
                    _current.Fields.Where(f => _invalid.Contains(f.Name)).Select(f => f.Label));
                return;
            }

            _saving = true;
            try
            {
                // The delegate gets its own copy, so later edits to _model cannot change what was
                // sent.
                var payload = (JsonObject)_model.DeepClone();
                // The null-forgiving calls rely on EditorContent showing Save only when the
                // matching Create or Update delegate exists.
                var r = _editId == null
                    ? await _current.Create!(ParentId, payload)
                    : await _current.Update!(ParentId, _editId.Value, payload);
                if (!r.Success) { _error = J.Error(r, "Could not save."); return; }
                Toasts.Success("Saved");
                _open = false;
                // On success only this section is reloaded, not its siblings.
                await LoadAsync(_current);
            }
            catch (JsonException jex) { _error = "Some values are invalid: " + jex.Message; }
            catch (Exception ex) { _error = "Unexpected error: " + ex.Message; }
            finally { _saving = false; }
        }

        private async Task DeleteAsync()
        {
            if (_current?.Delete == null || _editId == null) return;
            // The confirmation comes from DialogService, which ToastHost renders and answers.
            if (!await Dialogs.ConfirmAsync("Delete?", "This can't be undone.", "Delete", danger: true)) return;
            _saving = true;
            var r = await _current.Delete(ParentId, _editId.Value);
            _saving = false;
            if (!r.Success) { _error = J.Error(r, "Could not delete."); return; }
            Toasts.Success("Deleted");
            _open = false;
            await LoadAsync(_current);
        }

        /// <summary>
        /// The add/edit sheet: the section's fields, a file picker for sections that upload, the
        /// error, then the record's actions, Delete and Save as the section allows them.
        /// </summary>
        private void EditorContent(RenderTreeBuilder b)
        {
            // Renders nothing until Start has picked a section and built a model.
            if (_current == null || _model == null) return;
            b.OpenComponent<DynamicForm>(0);
            b.AddComponentParameter(1, "Fields", _current.Fields);
            b.AddComponentParameter(2, "Model", _model);
            b.AddComponentParameter(3, "IsEdit", _editId != null);
            b.AddComponentParameter(4, "Record", _record);
            b.AddComponentParameter(5, "Invalid", _invalid);
            b.CloseComponent();
            // A section with no UploadKind gets no file picker.
            if (_current.UploadKind != null)
            {
                b.OpenComponent<InputFile>(6);
                b.AddComponentParameter(7, "class", "input mt");
                b.AddComponentParameter(8, "accept", _current.UploadKind == "image" ? "image/*" : null);
                b.AddComponentParameter(9, "disabled", _uploading);
                b.AddComponentParameter(10, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, OnFileAsync));
                b.CloseComponent();
            }
            if (_error != null)
            {
                b.OpenElement(11, "div");
                b.AddAttribute(12, "class", "banner err mt");
                b.AddContent(13, _error);
                b.CloseElement();
            }
            b.OpenElement(14, "div");
            b.AddAttribute(15, "class", "sticky-actions");
            // Item actions and Delete apply only to a saved record, so they are hidden while
            // adding.
            if (_editId != null)
            {
                foreach (var a in _current.ItemActions)
                {
                    b.OpenElement(16, "button");
                    b.AddAttribute(17, "class", "write btn");
                    b.AddAttribute(18, "disabled", _saving);
                    b.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunActionAsync(a)));
                    b.AddContent(20, a.Label);
                    b.CloseElement();
                }
                if (_current.Delete != null)
                {
                    b.OpenElement(21, "button");
                    b.AddAttribute(22, "class", "write btn danger");
                    b.AddAttribute(23, "disabled", _saving);
                    b.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                    b.AddContent(25, "Delete");
                    b.CloseElement();
                }
            }
            if (_editId == null ? _current.Create != null : _current.Update != null)
            {
                b.OpenElement(26, "button");
                b.AddAttribute(27, "class", "write btn btn-primary");
                // Also disabled during an upload, so a record cannot be saved before its "url" is
                // set.
                b.AddAttribute(28, "disabled", _saving || _uploading);
                b.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
                b.AddContent(30, _saving ? "Saving…" : "Save");
                b.CloseElement();
            }
            b.CloseElement();
        }

        /// <summary>
        /// Runs the action with the parent id and the record id. On success it toasts, closes the
        /// sheet and reloads the section. On failure the sheet stays open with the message.
        /// </summary>
        private async Task RunActionAsync(SubAction a)
        {
            if (_current == null || _editId == null) return;
            _saving = true;
            var r = await a.Run(ParentId, _editId.Value);
            _saving = false;
            if (!r.Success) { _error = J.Error(r, "That didn't work."); return; }
            Toasts.Success(a.Label + " — done");
            _open = false;
            await LoadAsync(_current);
        }
    }
}
