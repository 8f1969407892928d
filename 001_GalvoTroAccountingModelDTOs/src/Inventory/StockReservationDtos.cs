/*
 * Immutable records carry stock reservation data: one to create a reservation, one to update it,
 * and a flat list row that shows product and warehouse names instead of their ids.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record CreateStockReservationRequest
{
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public decimal ReservedQuantity { get; init; }
    public string ReferenceDocumentType { get; init; } = string.Empty;
    public int ReferenceDocumentId { get; init; }
    public DateTime ReservedOn { get; init; }
    public DateTime? ExpiresOn { get; init; }
    /// <summary>
    /// Unless the caller sets them, a new reservation starts with status ACTIVE and its active flag
    /// true; the update record sets no such defaults.
    /// </summary>
    public string Status { get; init; } = "ACTIVE";
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateStockReservationRequest
{
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public decimal ReservedQuantity { get; init; }
    public string ReferenceDocumentType { get; init; }
    public int ReferenceDocumentId { get; init; }
    public DateTime ReservedOn { get; init; }
    public DateTime? ExpiresOn { get; init; }
    public string Status { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Only the update record carries this byte array, and it may be left null.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record StockReservationListItem
{
    public int Id { get; init; }
    public string ProductName { get; init; }
    public string WarehouseName { get; init; }
    public decimal ReservedQuantity { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public DateTime ReservedOn { get; init; }
    public string Status { get; init; }
    public bool IsActive { get; init; }
}
