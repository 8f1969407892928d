/*
 * Defines init-only records for listing, creating and updating purchase invoice references. The
 * update request repeats every create field and adds RowVersion bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseInvoiceReferenceListItem
{
    public int Id { get; init; }

    /// <summary>
    /// null! only silences nullable warnings. An instance built without setting this property still
    /// holds null.
    /// </summary>
    public string ReferenceType { get; init; } = null!;

    public string ReferenceDocumentNo { get; init; } = null!;

    public DateOnly? ReferenceDate { get; init; }

    public bool IsActive { get; init; }
}

public sealed record CreatePurchaseInvoiceReferenceRequest
{
    public string ReferenceType { get; init; } = null!;

    /// <summary>
    /// This numeric link is optional, while the document number below is non-nullable by type.
    /// </summary>
    public int? ReferenceDocumentId { get; init; }

    public string ReferenceDocumentNo { get; init; } = null!;

    public DateOnly? ReferenceDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }
}

public sealed record UpdatePurchaseInvoiceReferenceRequest
{
    public string ReferenceType { get; init; } = null!;

    public int? ReferenceDocumentId { get; init; }

    public string ReferenceDocumentNo { get; init; } = null!;

    public DateOnly? ReferenceDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}
