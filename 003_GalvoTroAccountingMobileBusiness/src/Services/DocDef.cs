/*
 * Describes one document type as data: its labels, kind, sales or purchase side, and delegates
 * that list, fetch, create, update and delete its records as JSON, plus optional PDF and
 * from-order delegates; the computed properties derive party fields and flags from IsSales and
 * Kind so callers need not branch on them.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using GalvoTro.Accounting.Mobile.BusinessApp.Models;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Declarative description of one document type.
/// </summary>
public sealed class DocDef
{
    public required string Key { get; init; }
    public required string Title { get; init; }
    public required string Plural { get; init; }
    public string Icon { get; init; } = "file-text";
    public required DocKind Kind { get; init; }

    /// <summary>Sales side (customer) vs purchase side (vendor).</summary>
    public required bool IsSales { get; init; }
    public required string NoPrefix { get; init; }
    public List<DocAction> Actions { get; init; } = new();

    /// <summary>
    /// Operations are supplied as delegates when the definition is built, so callers reach any
    /// document type through the same members; required forces each to be set, while Pdf and
    /// FromOrder may stay null.
    /// </summary>
    public required Func<string, int, int, Task<PageData<JsonElement>>> List { get; init; }
    public required Func<int, Task<ApiResult<JsonElement>>> Get { get; init; }
    public required Func<JsonObject, Task<ApiResult<JsonElement>>> Create { get; init; }
    public required Func<int, JsonObject, Task<ApiResult<JsonElement>>> Update { get; init; }
    public required Func<int, Task<ApiResult<JsonElement>>> Delete { get; init; }

    /// <summary>PDF for the saved document.</summary>
    public Func<int, Task<byte[]>>? Pdf { get; init; }

    /// <summary>Create pre-filled from a saved sales order.</summary>
    public Func<int, Task<ApiResult<JsonElement>>>? FromOrder { get; init; }

    /// <summary>
    /// A sales definition yields customerId and customerName, a purchase one vendorId and
    /// vendorName.
    /// </summary>
    public string PartyField => IsSales ? "customerId" : "vendorId";
    public string PartyNameField => IsSales ? "customerName" : "vendorName";
    public LookupKind PartyLookup => IsSales ? LookupKind.Customer : LookupKind.Vendor;
    public string PartyLabel => IsSales ? "Customer" : "Vendor";
    /// <summary>
    /// Only invoices report a due date.
    /// </summary>
    public bool HasDueDate => Kind == DocKind.Invoice;
    /// <summary>
    /// True for the delivery and receiving note kinds, false for all others.
    /// </summary>
    public bool IsNote => Kind is DocKind.DeliveryNote or DocKind.ReceivingNote;
}
