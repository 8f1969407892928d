namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>Body for creating a commercial product.</summary>
public sealed record CreateProductRequest
{
    /// <summary>Tenant-local code.</summary>
    public string ProductCode { get; init; } = null!;

    /// <summary>Display name.</summary>
    public string ProductName { get; init; } = null!;

    /// <summary>Product category.</summary>
    public int? CategoryId { get; init; }

    /// <summary>Unit of measure.</summary>
    public int? UomId { get; init; }

    /// <summary>G/S/SVC/ASSET.</summary>
    public string ProductType { get; init; } = null!;

    /// <summary>Whether the item is a service.</summary>
    public bool IsService { get; init; }

    /// <summary>Whether inventory is tracked.</summary>
    public bool StockTracked { get; init; }

    /// <summary>Default sales ledger.</summary>
    public int? DefaultSalesLedgerId { get; init; }

    /// <summary>Default purchase ledger.</summary>
    public int? DefaultPurchaseLedgerId { get; init; }

    /// <summary>Inventory ledger.</summary>
    public int? InventoryLedgerId { get; init; }

    /// <summary>HSN/SAC.</summary>
    public int? HsnSacId { get; init; }

    /// <summary>Default tax code.</summary>
    public int? DefaultTaxCodeId { get; init; }

    /// <summary>NONE/EXEMPT/NIL_RATED.</summary>
    public string? TaxabilityType { get; init; }

    /// <summary>GST exempt.</summary>
    public bool IsExempt { get; init; }

    /// <summary>GST non-taxable.</summary>
    public bool IsNonTaxable { get; init; }

    /// <summary>Default sales discount %.</summary>
    public decimal? DefaultSalesDiscountPct { get; init; }

    /// <summary>Default purchase discount %.</summary>
    public decimal? DefaultPurchaseDiscountPct { get; init; }

    /// <summary>Max discount %.</summary>
    public decimal? MaxDiscountPct { get; init; }

    /// <summary>Reorder level.</summary>
    public decimal? ReorderLevel { get; init; }

    /// <summary>Opening stock.</summary>
    public decimal? OpeningStock { get; init; }

    /// <summary>Description.</summary>
    public string? Description { get; init; }

    /// <summary>Image URL.</summary>
    public string? ImageUrl { get; init; }

    /// <summary>Barcode.</summary>
    public string? Barcode { get; init; }

    /// <summary>SKU.</summary>
    public string? Sku { get; init; }

    /// <summary>Remarks.</summary>
    public string? Remarks { get; init; }

    /// <summary>Active flag (defaults true).</summary>
    public bool IsActive { get; init; } = true;

    /// <summary>Item commercial nature.</summary>
    public string? ItemNature { get; init; }

    /// <summary>Consumption tracking flag.</summary>
    public bool ConsumptionTrackingEnabled { get; init; }

    /// <summary>Expense recognition method.</summary>
    public string? ExpenseRecognitionMethod { get; init; }

    /// <summary>Expense posting account.</summary>
    public int? ExpenseAccountId { get; init; }

    /// <summary>Optional cost centre for expense billing lines.</summary>
    public int? DefaultCostCenterId { get; init; }

    /// <summary>Whether the item may be sold (default <c>true</c>); <c>false</c> marks a purchase-only item.</summary>
    public bool SaleAllowed { get; init; } = true;
}
