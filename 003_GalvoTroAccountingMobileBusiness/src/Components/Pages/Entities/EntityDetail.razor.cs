/*
 * Renders a detail page for whichever entity definition the route key selects.
 * OnParametersSetAsync looks the definition up in the registry and LoadAsync fetches the record by
 * Id. BuildRenderTree then draws a loading, error or record view from the shared fields _def,
 * _record, _loading, _busy and _error: a header card, the field list, visible actions,
 * sub-sections and a delete button. Actions and delete ask for confirmation through the dialog
 * service and report through toasts; a successful action reloads the record, and a successful
 * delete navigates back to the list.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Components.Shared;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Mobile.BusinessApp.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Text.Json;
using J = GalvoTro.Accounting.Mobile.BusinessApp.Services.J;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Components.Pages.Entities
{
    /// <summary>Generic detail screen for any EntityDef. Shows the record's fields,
    /// then its actions, then its sub-lists, with edit in the header and delete at the
    /// bottom when the definition supports them.</summary>
    [Route("/m/{Key}/{Id:int}")]
    public class EntityDetail : ComponentBase
    {
        [Inject] ToastService Toasts { get; set; } = default!;
        [Inject] DialogService Dialogs { get; set; } = default!;
        [Inject] NavigationManager Nav { get; set; } = default!;
        [Inject] EntityRegistry Registry { get; set; } = default!;

        /// <summary>Capability id of the entity definition.</summary>
        [Parameter] public string Key { get; set; } = "";
        /// <summary>
        /// Route value constrained to int by the template; it is also passed to SubSections as the
        /// parent id.
        /// </summary>
        [Parameter] public int Id { get; set; }

        /// <summary>
        /// Stays null when Key matches no registered definition, which LoadAsync turns into an
        /// error instead of calling the API.
        /// </summary>
        EntityDef? _def;
        /// <summary>
        /// A failed reload does not clear this, so an older record can remain; the error branch is
        /// checked first, so it is not shown while _error is set.
        /// </summary>
        JsonElement? _record;
        /// <summary>
        /// _loading starts true so the first render shows the skeleton; _busy disables the action
        /// and delete buttons while a call runs.
        /// </summary>
        bool _loading = true, _busy;
        string? _error;

        /// <summary>
        /// Sequence numbers are tied to source positions, so rows drawn inside loops reuse the same
        /// numbers for every item, as Blazor's diffing expects.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, _def?.Title ?? "Details")));
            builder.CloseComponent();

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "page");

            // ── Header ───────────────────────────────────────────────────────
            builder.OpenComponent<PageHeader>(6);
            // Uses the record's own title once loaded, otherwise the definition title, or
            // "Details" when the key is unknown.
            builder.AddComponentParameter(7, "Title",
                _record is JsonElement head && _def != null ? _def.ItemTitle(head) : _def?.Title ?? "Details");
            builder.AddComponentParameter(8, "Subtitle", _def?.Title);
            // Goes back to the entity list, or to /more when no definition was found.
            builder.AddComponentParameter(9, "BackHref", _def == null ? "/more" : "/m/" + _def.Key);
            builder.AddAttribute(10, "Actions", (RenderFragment)(h =>
            {
                // Edit appears only when the definition allows editing, has an Update delegate and
                // a record is loaded; it navigates to the edit route built from the same Key and
                // Id.
                if (_def is { CanEdit: true, Update: not null } && _record.HasValue)
                {
                    h.OpenElement(11, "button");
                    h.AddAttribute(12, "class", "write icon-btn brand");
                    h.AddAttribute(13, "aria-label", "Edit");
                    h.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this,
                        () => Nav.NavigateTo($"/m/{Key}/{Id}/edit", forceLoad: false, replace: false)));
                    h.OpenComponent<Icon>(15);
                    h.AddComponentParameter(16, "Name", "edit");
                    h.CloseComponent();
                    h.CloseElement();
                }
            }));
            builder.CloseComponent();

            // ── Body ─────────────────────────────────────────────────────────
            if (_loading)
            {
                // Five skeleton rows while the first or any later load is in progress.
                builder.OpenComponent<States>(17);
                builder.AddComponentParameter(18, "Mode", "loading");
                builder.AddComponentParameter(19, "Rows", 5);
                builder.CloseComponent();
            }
            else if (_error != null)
            {
                builder.OpenComponent<States>(20);
                builder.AddComponentParameter(21, "Mode", "error");
                builder.AddComponentParameter(22, "Message", _error);
                // Retry runs LoadAsync again; with an unknown key it just sets the same error.
                builder.AddComponentParameter(23, "OnRetry", EventCallback.Factory.Create(this, LoadAsync));
                builder.CloseComponent();
            }
            else if (_record is JsonElement r && _def != null)
            {
                // Computed once and shared by the avatar initials and the bold title line.
                string title = _def.ItemTitle(r);

                builder.OpenElement(24, "div");
                builder.AddAttribute(25, "class", "card pad row");
                builder.OpenElement(26, "span");
                builder.AddAttribute(27, "class", "avatar");
                builder.AddAttribute(28, "style", "width:54px;height:54px;font-size:18px");
                builder.AddContent(29, Fmt.Initials(title));
                builder.CloseElement();
                builder.OpenElement(31, "div");
                builder.AddAttribute(32, "class", "grow");
                builder.OpenElement(33, "div");
                builder.AddAttribute(34, "class", "bold");
                builder.AddAttribute(35, "style", "font-size:17px");
                builder.AddContent(36, title);
                builder.CloseElement();
                builder.OpenElement(38, "div");
                builder.AddAttribute(39, "class", "muted small");
                builder.AddContent(40, _def.ItemSub(r));
                builder.CloseElement();
                builder.CloseElement();
                // The badge delegate is optional; a missing delegate or an empty result leaves the
                // badge out, and its text also picks the colour class through Fmt.StatusClass.
                string? badge = _def.ItemBadge?.Invoke(r);
                if (!string.IsNullOrEmpty(badge))
                {
                    builder.OpenElement(41, "span");
                    builder.AddAttribute(42, "class", "badge " + Fmt.StatusClass(badge));
                    builder.AddContent(43, badge);
                    builder.CloseElement();
                }
                builder.CloseElement();

                builder.OpenElement(44, "div");
                builder.AddAttribute(45, "class", "card pad mt");
                // Rows follow DetailFields order, and any field whose value Display turns into
                // null is skipped entirely, label included.
                foreach (string f in _def.DetailFields)
                {
                    string? v = Display(r, f);
                    if (v == null) continue;
                    builder.OpenElement(46, "div");
                    builder.AddAttribute(47, "class", "kv");
                    builder.OpenElement(48, "span");
                    builder.AddContent(49, Label(f));
                    builder.CloseElement();
                    builder.OpenElement(50, "span");
                    builder.AddContent(51, v);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                builder.CloseElement();

                // Visibility is decided per record, so the Actions heading only appears when at
                // least one action applies to this record's current state.
                var actions = _def.Actions.Where(x => x.Visible(r)).ToList();
                if (actions.Count > 0)
                {
                    builder.AddMarkupContent(52, "<div class=\"section-title\"><span>Actions</span></div>");
                    builder.OpenElement(53, "div");
                    builder.AddAttribute(54, "class", "stack");
                    foreach (var a in actions)
                    {
                        builder.OpenElement(55, "button");
                        // Any style other than the three known ones adds no modifier class,
                        // leaving a plain block button.
                        string style = a.Style switch
                        {
                            "primary" => "btn-primary",
                            "ok" => "btn-ok",
                            "danger" => "btn-danger",
                            _ => ""
                        };
                        builder.AddAttribute(56, "class", "write btn btn-block " + style);
                        // Because every action button and the delete button read _busy, starting
                        // one call disables all of them on the next render.
                        builder.AddAttribute(57, "disabled", _busy);
                        builder.AddAttribute(58, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RunAction(a)));
                        builder.OpenComponent<Icon>(59);
                        builder.AddComponentParameter(60, "Name", a.Icon);
                        builder.CloseComponent();
                        builder.AddContent(61, " ");
                        builder.AddContent(62, a.Label);
                        builder.CloseElement();
                    }
                    builder.CloseElement();
                }

                // Sub-lists load themselves from the parent id; nothing is drawn when the
                // definition has no sections.
                if (_def.Sections.Count > 0)
                {
                    builder.OpenComponent<SubSections>(63);
                    builder.AddComponentParameter(64, "Sections", _def.Sections);
                    builder.AddComponentParameter(65, "ParentId", Id);
                    builder.CloseComponent();
                }

                // Requires both the CanDelete flag and a Delete delegate, the same pairing the
                // edit button uses with Update.
                if (_def.CanDelete && _def.Delete != null)
                {
                    builder.OpenElement(66, "button");
                    builder.AddAttribute(67, "class", "write btn btn-danger btn-block mt");
                    builder.AddAttribute(68, "disabled", _busy);
                    builder.AddAttribute(69, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, DeleteAsync));
                    builder.OpenComponent<Icon>(70);
                    builder.AddComponentParameter(71, "Name", "trash");
                    builder.CloseComponent();
                    builder.AddContent(72, " Delete ");
                    builder.AddContent(73, _def.Title);
                    builder.CloseElement();
                }
            }

            builder.CloseElement();
        }

        /// <summary>
        /// Runs on every parameter change, so moving between two records of the same or another
        /// entity reuses this component and reloads.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            _def = Registry.Find(Key);
            await LoadAsync();
        }

        async Task LoadAsync()
        {
            // An unknown key stops loading with an error and never calls the API.
            if (_def == null) { _loading = false; _error = "Unknown screen."; return; }
            _loading = true; _error = null;
            ApiResult<JsonElement> r = await _def.Get(Id);
            _loading = false;
            // J.Error supplies the message, with the given fallback text as the default.
            if (!r.Success) { _error = J.Error(r, "Could not load this record."); return; }
            _record = r.Data;
        }

        async Task DeleteAsync()
        {
            if (_def?.Delete == null) return;
            // Cancelling returns before _busy is set, leaving the page unchanged.
            if (!await Dialogs.ConfirmAsync("Delete " + _def.Title + "?",
                "This can't be undone. Records already used in transactions can't be deleted.",
                "Delete", true)) return;
            _busy = true;
            ApiResult<JsonElement> r = await _def.Delete(Id);
            _busy = false;
            if (!r.Success) { Toasts.Error(J.Error(r, "Could not delete.")); return; }
            Toasts.Success(_def.Title + " deleted");
            // replace: true swaps the deleted record's page out of history, so going back from the
            // list does not return to it.
            Nav.NavigateTo("/m/" + _def.Key, forceLoad: false, replace: true);
        }

        async Task RunAction(EntityAction a)
        {
            // Only actions with ConfirmText ask first; the dialog uses the action label as title
            // and confirm button.
            if (a.ConfirmText != null &&
                !await Dialogs.ConfirmAsync(a.Label, a.ConfirmText, a.Label, a.Style == "danger")) return;
            _busy = true;
            var r = await a.Run(Id);
            _busy = false;
            if (!r.Success) { Toasts.Error(J.Error(r, "That didn't work.")); return; }
            Toasts.Success(a.SuccessText ?? "Done");
            // Reloading after success refreshes fields, badge and action visibility, and shows the
            // skeleton again while it runs.
            await LoadAsync();
        }

        // ── Display ──────────────────────────────────────────────────────────
        static string Label(string f) => Fmt.Humanize(f);

        /// <summary>Format any JSON value for display: money, dates and numbers through
        /// Fmt, bools → Yes/No. Null or empty → null and the row is skipped.</summary>
        static string? Display(JsonElement r, string f)
        {
            // A missing property, JSON null or undefined all give null, which hides the row.
            if (!J.TryProp(r, f, out JsonElement v) || v.ValueKind is JsonValueKind.Null or JsonValueKind.Undefined) return null;
            switch (v.ValueKind)
            {
                case JsonValueKind.True: return "Yes";
                case JsonValueKind.False: return "No";
                case JsonValueKind.Number:
                    // Fields whose names contain amount, balance or limit in any case are
                    // formatted as money, so "creditLimit" gets money formatting and "quantity"
                    // goes through Fmt.Num.
                    decimal n = J.Dec(r, f);
                    var fl = f.ToLowerInvariant();
                    return (fl.Contains("amount") || fl.Contains("balance") || fl.Contains("limit"))
                        ? Fmt.Money(n, true)
                        : Fmt.Num(n);
                case JsonValueKind.String:
                    string s = v.GetString()!;
                    if (string.IsNullOrWhiteSpace(s)) return null;
                    // A string counts as a date only if it has at least 10 characters with dashes
                    // at positions 4 and 7 (yyyy-MM-dd shape) and J.Date parses it; otherwise the
                    // raw string is shown.
                    if (s.Length >= 10 && s[4] == '-' && s[7] == '-' && J.Date(r, f) is var d && d.HasValue)
                        return Fmt.Date(d);
                    return s;
                // Objects and arrays have no display form and are skipped like nulls.
                default: return null;
            }
        }
    }
}
