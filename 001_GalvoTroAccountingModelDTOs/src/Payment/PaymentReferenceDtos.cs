namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Partial update — service merges provided non-null values onto the
/// existing runtime entity.
/// </summary>
public sealed record UpdatePaymentReferenceRequest
{
    /// <summary>
    /// New type code, e.g. <c>"INVOICE"</c>, <c>"CHEQUE"</c>,
    /// <c>"POSTDATED_CHEQUE"</c>, <c>"MPESA"</c>. Must be an active seed value.
    /// </summary>
    public string? ReferenceType { get; init; }

    /// <summary>Debit/credit note header FK. Pass -1 to clear (set to null).</summary>
    public int? ReferenceDocumentId { get; init; }

    /// <summary>Debit/credit note reference number. Pass empty string to clear.</summary>
    public string? ReferenceDocumentNo { get; init; }

    /// <summary>Reference date. Pass DateOnly.MinValue to clear.</summary>
    public DateOnly? ReferenceDate { get; init; }

    /// <summary>Multi-line text. Pass empty string to clear.</summary>
    public string? Remarks { get; init; }

    /// <summary>
    /// Not nullable, unlike the other fields here: an omitted IsActive arrives as false, whereas
    /// the create request defaults to true.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>SQL timestamp for optimistic concurrency. Must be captured from a prior read.</summary>
    public byte[] RowVersion { get; init; }
}

public sealed record PaymentReferenceResponse
{
    public int Id { get; init; }
    public int PaymentId { get; init; }
    public string ReferenceType { get; init; }
    /// <summary>
    /// Null unless a document is linked, which the create rules allow only for INVOICE.
    /// </summary>
    public int? ReferenceDocumentId { get; init; }
    public string ReferenceDocumentNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public string Remarks { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Pass this value back unchanged as the update request's RowVersion.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

/// <summary>
/// String fields default to empty rather than null, so on create an empty ReferenceDocumentNo or
/// Remarks just means none; clearing with an empty string applies only to updates.
/// </summary>
public sealed record CreatePaymentReferenceRequest
{
    /// <summary>
    /// Type code, e.g. <c>"INVOICE"</c>, <c>"CHEQUE"</c>,
    /// <c>"POSTDATED_CHEQUE"</c>, <c>"MPESA"</c>. Must be an active seed value.
    /// </summary>
    public string ReferenceType { get; init; } = string.Empty;

    /// <summary>
    /// Required when ReferenceType is "INVOICE"; must be null for all other types.
    /// </summary>
    public int? ReferenceDocumentId { get; init; }

    /// <summary>
    /// Optional reference number (cheque number, M-Pesa code, paper invoice
    /// number, etc.). Free-form.
    /// </summary>
    public string ReferenceDocumentNo { get; init; } = string.Empty;

    /// <summary>
    /// Optional date the reference was issued (cheque date, M-Pesa
    /// transaction date, etc.). Does not need to equal the payment date.
    /// </summary>
    public DateOnly? ReferenceDate { get; init; }

    /// <summary>
    /// Free-form notes about the reference, e.g. "Cheque date 14/05/2026".
    /// </summary>
    public string Remarks { get; init; } = string.Empty;

    /// <summary>
    /// Defaults to active; the entity's <c>Create</c> factory seeds this,
    /// and clients can pass <c>false</c> to stage a reference but defer
    /// activation.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
