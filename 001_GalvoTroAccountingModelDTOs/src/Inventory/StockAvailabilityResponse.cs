/// <summary>
/// File: StockAvailabilityResponse.cs
/// Path: TalvoNix.Accounting.Model/DTOs/Inventory/StockAvailabilityResponse.cs
/// Date: 2026-02-23
/// Description: Response for stock availability check — current qty, reserved qty, available qty.
/// </summary>
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

/// <summary>Stock availability check result for a product in a warehouse.</summary>
public sealed record StockAvailabilityResponse
{
    /// <summary>Product ID.</summary>
    public int ProductId { get; init; }

    /// <summary>Product name.</summary>
    public string ProductName { get; init; } = null!;

    /// <summary>Warehouse ID.</summary>
    public int WarehouseId { get; init; }

    /// <summary>Warehouse name.</summary>
    public string WarehouseName { get; init; } = null!;

    /// <summary>Total current stock quantity.</summary>
    public decimal CurrentQuantity { get; init; }

    /// <summary>Quantity reserved by open orders.</summary>
    public decimal ReservedQuantity { get; init; }

    /// <summary>Available quantity (current - reserved).</summary>
    public decimal AvailableQuantity { get; init; }

    /// <summary>Required quantity to check.</summary>
    public decimal RequiredQuantity { get; init; }

    /// <summary>Whether there is enough available stock.</summary>
    public bool IsAvailable { get; init; }

    /// <summary>Shortfall quantity (0 if sufficient, positive if short).</summary>
    public decimal ShortfallQuantity { get; init; }
}
