/*
 * Immutable input record for creating a tracking entry; it has no Id or RowVersion, and Status may
 * be omitted.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Create request DTO for batch/serial tracking entry.
/// </summary>
public sealed record CreateBatchSerialTrackingRequest
{
    public int ProductId { get; init; }
    public string BatchNo { get; init; } = default!;
    public string? SerialNo { get; init; }
    public DateOnly? ManufactureDate { get; init; }
    public DateOnly? ExpiryDate { get; init; }
    public int? WarehouseId { get; init; }
    public decimal? Quantity { get; init; }
    public string? Status { get; init; }
    /// <summary>
    /// Omitting IsActive yields true, not false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
