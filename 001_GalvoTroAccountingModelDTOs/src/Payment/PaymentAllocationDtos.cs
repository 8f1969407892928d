namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Create a payment allocation row.
/// </summary>
public sealed record CreatePaymentAllocationRequest
{
    /// <summary>
    /// Kind of allocation.
    /// </summary>
    public string AllocationType { get; init; } = default!;

    /// <summary>
    /// Applied amount.
    /// </summary>
    public decimal AllocationAmount { get; init; }

    /// <summary>
    /// Target document type; optional.
    /// </summary>
    public string? TargetDocumentType { get; init; }

    /// <summary>
    /// Target document id (if TargetDocumentType is provided).
    /// </summary>
    public int? TargetDocumentId { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Defaults to true, so a create request that omits the flag yields an active allocation.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// Update a payment allocation row.
/// </summary>
public sealed record UpdatePaymentAllocationRequest
{
    /// <summary>
    /// The default! initializer only silences the nullable warning; the value stays null when the
    /// field is not supplied.
    /// </summary>
    public string AllocationType { get; init; } = default!;
    public decimal AllocationAmount { get; init; }
    public string? TargetDocumentType { get; init; }
    public int? TargetDocumentId { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Unlike the create request, this has no initializer, so an update that omits the flag sets it
    /// to false.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>Row version value.</summary>
    public byte[]? RowVersion { get; init; }
}

/// <summary>
/// Compact list item for payment allocations.
/// </summary>
public sealed record PaymentAllocationListItem
{
    public int Id { get; init; }
    public string AllocationType { get; init; } = default!;
    public decimal AllocationAmount { get; init; }
    public string? TargetDocumentType { get; init; }
    public int? TargetDocumentId { get; init; }
    /// <summary>The number of the invoice allocated to, which the payment screen shows.</summary>
    public string? InvoiceNo { get; init; }
    public bool IsActive { get; init; }
}
