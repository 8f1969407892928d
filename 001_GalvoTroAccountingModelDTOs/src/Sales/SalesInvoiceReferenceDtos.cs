/*
 * Init-only records for a reference attached to a sales invoice: a full response, create and
 * update requests, and a slimmer list projection. The create request has no id, invoice id or
 * RowVersion, while the update request keeps RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesInvoiceReferenceResponse
{
    public int Id { get; init; }
    public int SalesInvoiceId { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings; if the value is never set, it is
    /// still null at run time.
    /// </summary>
    public string ReferenceType { get; init; } = null!;
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public string? Remarks { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make two
    /// responses unequal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateSalesInvoiceReferenceRequest
{
    public string ReferenceType { get; init; } = null!;
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public string? Remarks { get; init; }

    /// <summary>
    /// A create request that omits IsActive gets true.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateSalesInvoiceReferenceRequest
{
    public string ReferenceType { get; init; } = null!;
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Unlike the create request, this has no initializer, so an omitted value is false.
    /// </summary>
    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}

public sealed record SalesInvoiceReferenceListItem
{
    public int Id { get; init; }
    public string ReferenceType { get; init; } = null!;
    public string? ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public bool IsActive { get; init; }
}
