/*
 * A batch's list row with product and warehouse shown by name; BatchNo and Status are
 * non-nullable, while serial number, expiry and quantity may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record BatchSerialTrackingListItem
{
    public int Id { get; init; }
    public string? ProductName { get; init; }
    public string BatchNo { get; init; } = default!;
    public string? SerialNo { get; init; }
    public DateOnly? ExpiryDate { get; init; }
    public string? WarehouseName { get; init; }
    public decimal? Quantity { get; init; }
    public string Status { get; init; } = default!;
    public bool IsActive { get; init; }
}
