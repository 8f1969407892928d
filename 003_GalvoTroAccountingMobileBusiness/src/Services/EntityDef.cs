using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// The schema that drives one entity stream. One definition gives a stream its list,
/// search, form, save and delete, so a module is mostly data rather than a screen.
/// </summary>
public sealed class EntityDef
{
    /// <summary>Route segment also used as the navigation parameter.</summary>
    public required string Key { get; init; }

    /// <summary>Singular title for bars and empty states, for example Customer.</summary>
    public required string Title { get; init; }

    /// <summary>Plural title for the list screen, for example Customers.</summary>
    public required string Plural { get; init; }

    /// <summary>Material icon name for the module tiles.</summary>
    public string Icon { get; init; } = "clipboard";

    /// <summary>Accent colour name, used for tiles and avatars.</summary>
    public string Color { get; init; } = "";

    /// <summary>Pulls the heading of a row out of an item, null for no data.</summary>
    public required Func<JsonElement, string?> ItemTitle { get; init; }

    /// <summary>Pulls the second line of a row out of an item.</summary>
    public required Func<JsonElement, string?> ItemSub { get; init; }

    /// <summary>Pulls the trailing figure of a row, a balance or a total, if there is one.</summary>
    public Func<JsonElement, string?>? ItemTrail { get; init; }

    /// <summary>Pulls the coloured badge word of a row, like a status.</summary>
    public Func<JsonElement, string?>? ItemBadge { get; init; }

    /// <summary>Form fields in display order. The detail screen reuses them as rows.</summary>
    public required List<FieldDef> Fields { get; init; }

    /// <summary>Fields shown on the detail screen, in order. Empty means all form fields.</summary>
    public List<string> DetailFields { get; init; } = new();

    /// <summary>Fetches a page of the list.</summary>
    public required Func<string?, int, int, Task<PageData<JsonElement>>> List { get; init; }

    /// <summary>Fetches one record for the detail and edit screens.</summary>
    public required Func<int, Task<ApiResult<JsonElement>>> Get { get; init; }

    /// <summary>Creates a record from the composed body.</summary>
    public required Func<JsonObject, Task<ApiResult<JsonElement>>> Create { get; init; }

    /// <summary>Updates a record. Absent when the entity cannot be edited.</summary>
    public Func<int, JsonObject, Task<ApiResult<JsonElement>>>? Update { get; init; }

    /// <summary>Deletes a record.</summary>
    public Func<int, Task<ApiResult<JsonElement>>>? Delete { get; init; }

    /// <summary>Child collections shown both on create and on the detail screen.</summary>
    public List<SubDef> Sections { get; set; } = new();

    /// <summary>Custom buttons on the detail screen.</summary>
    public List<EntityAction> Actions { get; init; } = new();

    /// <summary>Whether the floating button and its buttons are offered at all.</summary>
    public bool CanCreate { get; init; } = true;

    /// <summary>Whether Edit is offered on the detail screen.</summary>
    public bool CanEdit { get; init; } = true;

    /// <summary>
    /// Whether Delete is offered. Some records must not go (a person is shared), and a
    /// missing <see cref="Delete"/> hides it regardless.
    /// </summary>
    public bool CanDelete { get; init; } = true;
}

/// <summary>A child collection: lines, instalments, or a set of attachments.</summary>
public sealed class SubDef
{
    /// <summary>Route segment.</summary>
    public required string Key { get; init; }

    /// <summary>Heading above the section and title of its add sheet.</summary>
    public required string Title { get; init; }

    /// <summary>Icon shown beside the heading and behind an empty section.</summary>
    public string Icon { get; init; } = "clipboard";

    /// <summary>Form fields of one row, also the drivers of its add sheet.</summary>
    public required List<FieldDef> Fields { get; init; }

    /// <summary>Heading of a row.</summary>
    public required Func<JsonElement, string?> ItemTitle { get; init; }

    /// <summary>Second line of a row.</summary>
    public required Func<JsonElement, string?> ItemSub { get; init; }

    /// <summary>Trailing figure of a row.</summary>
    public Func<JsonElement, string?>? ItemTrail { get; init; }

    /// <summary>Reads the rows of the section.</summary>
    public required Func<int, Task<ApiResult<List<JsonElement>>>> List { get; init; }

    /// <summary>Adds a row. Absent makes the section read-only.</summary>
    public Func<int, JsonObject, Task<ApiResult<JsonElement>>>? Create { get; init; }

    /// <summary>Edits a row from the in-app editor. Absent keeps the row read-only.</summary>
    public Func<int, int, JsonObject, Task<ApiResult<JsonElement>>>? Update { get; init; }

    /// <summary>Removes a row. Absent hides its remove button.</summary>
    public Func<int, int, Task<ApiResult<JsonElement>>>? Delete { get; init; }

    /// <summary>Custom actions offered on a row, like send, preview, pay.</summary>
    public List<SubAction> ItemActions { get; init; } = new();

    /// <summary>Server UploadKind of the section, set when its add offers the file camera.</summary>
    public string? UploadKind { get; init; }

    /// <summary>
    /// True when the endpoint returns the parent record and has no list to walk, so
    /// its rows come out of that record rather than out of <see cref="List"/>.
    /// </summary>
    public bool Single { get; init; }

    /// <summary>
    /// Reads the record behind one uploaded image, so the phone can show the extraction
    /// as a form and look up names against it rather than trust the photo.
    /// </summary>
    public Func<int, int, Task<ApiResult<JsonElement>>>? GetOne { get; init; }
}

/// <summary>A button on one row of a section.</summary>
public sealed record SubAction(
    string Label,
    string Icon,
    Func<int, int, Task<ApiResult<JsonElement>>> Run,
    string Style = "");

/// <summary>A button on the detail screen.</summary>
public sealed class EntityAction
{
    /// <summary>Button text.</summary>
    public required string Label { get; init; }

    /// <summary>Material icon name.</summary>
    public string Icon { get; init; } = "check";

    /// <summary>Accent action name: navy, teal, orange, red, yellow, or default.</summary>
    public string Style { get; init; } = "";

    /// <summary>The call. Receives the id of the current record.</summary>
    public required Func<int, Task<ApiResult<JsonElement>>> Run { get; init; }

    /// <summary>Decides whether the button shows for an item, for example by status.</summary>
    public Func<JsonElement, bool> Visible { get; init; } = _ => true;

    /// <summary>When set, the button asks this before <see cref="Run"/> runs.</summary>
    public string? ConfirmText { get; init; }

    /// <summary>Toast shown after a successful run. Defaults to the server message.</summary>
    public string? SuccessText { get; init; }
}
