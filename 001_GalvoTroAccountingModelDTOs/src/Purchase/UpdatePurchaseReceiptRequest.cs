namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Request payload for updating a purchase receipt.
/// </summary>
public sealed record UpdatePurchaseReceiptRequest
{
    /// <summary>
    /// Optional branch identifier.
    /// </summary>
    public int? BranchId { get; init; }

    /// <summary>
    /// Receipt document number.
    /// </summary>
    public string DocumentNo { get; init; } = default!;

    /// <summary>
    /// Receipt document date.
    /// </summary>
    public DateOnly DocumentDate { get; init; }

    /// <summary>
    /// Optional related purchase order identifier.
    /// </summary>
    public int? PurchaseOrderId { get; init; }

    /// <summary>
    /// Vendor identifier.
    /// </summary>
    public int VendorId { get; init; }

    /// <summary>
    /// Optional warehouse identifier.
    /// </summary>
    public int? WarehouseId { get; init; }

    /// <summary>
    /// Receipt status.
    /// </summary>
    public string ReceiptStatus { get; init; } = default!;

    /// <summary>
    /// Optional receipt notes.
    /// </summary>
    public string? Notes { get; init; }

    /// <summary>
    /// Indicates whether the receipt is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Concurrency token.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
