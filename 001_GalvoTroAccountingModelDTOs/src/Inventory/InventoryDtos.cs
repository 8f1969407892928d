namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>
/// Data contract used when an existing stock balance is updated.
/// </summary>
public sealed record UpdateStockBalanceRequest
{
    /// <summary>
    /// Product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Warehouse identifier.
    /// </summary>
    public int WarehouseId { get; init; }

    /// <summary>
    /// Optional warehouse location identifier.
    /// </summary>
    public int? StockLocationId { get; init; }

    /// <summary>
    /// Current quantity.
    /// </summary>
    public decimal CurrentQuantity { get; init; }

    /// <summary>
    /// Quantity reserved for pending transactions.
    /// </summary>
    public decimal ReservedQuantity { get; init; }

    /// <summary>
    /// Optional available quantity.
    /// </summary>
    public decimal? AvailableQuantity { get; init; }

    /// <summary>
    /// Indicates whether the stock balance is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Row version used for optimistic concurrency control.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

/// <summary>
/// Data contract used when a stock balance is created.
/// </summary>
public sealed record CreateStockBalanceRequest
{
    /// <summary>
    /// Product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Warehouse identifier.
    /// </summary>
    public int WarehouseId { get; init; }

    /// <summary>
    /// Optional warehouse location identifier.
    /// </summary>
    public int? StockLocationId { get; init; }

    /// <summary>
    /// Opening quantity in stock.
    /// </summary>
    public decimal CurrentQuantity { get; init; }

    /// <summary>
    /// Initial quantity reserved for pending transactions.
    /// </summary>
    public decimal ReservedQuantity { get; init; }

    /// <summary>
    /// Optional initial available quantity.
    /// </summary>
    public decimal? AvailableQuantity { get; init; }

    /// <summary>
    /// Indicates whether the stock balance is active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

/// <summary>
/// Summary item used to display stock balances.
/// </summary>
public sealed record StockBalanceListItem
{
    /// <summary>
    /// Stock balance identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Product name from the related product record.
    /// </summary>
    public string ProductName { get; init; } = null!;

    /// <summary>
    /// Warehouse name from the related warehouse record.
    /// </summary>
    public string WarehouseName { get; init; } = null!;

    /// <summary>
    /// Quantity physically present in stock.
    /// </summary>
    public decimal CurrentQuantity { get; init; }

    /// <summary>
    /// Quantity reserved for pending transactions.
    /// </summary>
    public decimal ReservedQuantity { get; init; }

    /// <summary>
    /// Quantity available after reservations.
    /// </summary>
    public decimal? AvailableQuantity { get; init; }

    /// <summary>
    /// Indicates whether the stock balance is active.
    /// </summary>
    public bool IsActive { get; init; }
}

/// <summary>
/// Response contract for an existing stock reservation.
/// </summary>
public sealed record StockReservationResponse
{
    /// <summary>
    /// Reservation identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Product identifier.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Product name from the related product record.
    /// </summary>
    public string ProductName { get; init; } = null!;

    /// <summary>
    /// Warehouse identifier.
    /// </summary>
    public int WarehouseId { get; init; }

    /// <summary>
    /// Warehouse name from the related warehouse record.
    /// </summary>
    public string WarehouseName { get; init; } = null!;

    /// <summary>
    /// Reserved quantity.
    /// </summary>
    public decimal ReservedQuantity { get; init; }

    /// <summary>
    /// Business document type that generated the reservation.
    /// </summary>
    public string ReferenceDocumentType { get; init; } = null!;

    /// <summary>
    /// Identifier of the source business document.
    /// </summary>
    public int ReferenceDocumentId { get; init; }

    /// <summary>
    /// Date and time when the stock was reserved.
    /// </summary>
    public DateTime ReservedOn { get; init; }

    /// <summary>
    /// Date and time when the reservation expires.
    /// </summary>
    public DateTime? ExpiresOn { get; init; }

    /// <summary>
    /// Current reservation status.
    /// </summary>
    public string Status { get; init; } = null!;

    /// <summary>
    /// Indicates whether the reservation is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Row version used for optimistic concurrency control.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
