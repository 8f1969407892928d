/*
 * Immutable record returning one tracking entry, with product and warehouse ids paired with their
 * names and an optional row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Response DTO for batch/serial tracking entry.
/// </summary>
public sealed record BatchSerialTrackingResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    /// <summary>
    /// default! only silences nullable warnings; if the value is never set, it is still null.
    /// </summary>
    public string ProductName { get; init; } = default!;
    public string BatchNo { get; init; } = default!;
    public string? SerialNo { get; init; }
    public DateOnly? ManufactureDate { get; init; }
    public DateOnly? ExpiryDate { get; init; }
    public int? WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public decimal? Quantity { get; init; }
    public string Status { get; init; } = default!;
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
