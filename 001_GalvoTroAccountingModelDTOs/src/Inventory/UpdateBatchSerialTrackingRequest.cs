/*
 * Immutable input record for changing a tracking entry, carrying the RowVersion bytes alongside
 * the editable fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Update request DTO for batch/serial tracking entry.
/// </summary>
public sealed record UpdateBatchSerialTrackingRequest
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
    /// No initializer here, so an omitted IsActive becomes false, unlike the create request's
    /// default of true.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
