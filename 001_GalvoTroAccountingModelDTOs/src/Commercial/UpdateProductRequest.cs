namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// Updates a commercial product.
/// RowVersion prevents concurrent edit overwrite (optimistic concurrency).
/// </summary>
public sealed record UpdateProductRequest
{
    /// <summary>Product code.</summary>
    public string ProductCode { get; init; } = null!;
    /// <summary>Product name.</summary>
    public string ProductName { get; init; } = null!;
    /// <summary>FK to pos_category.</summary>
    public int? CategoryId { get; init; }
    /// <summary>FK to com_uom.</summary>
    public int? UomId { get; init; }
    /// <summary>Product type.</summary>
    public string? ProductType { get; init; }
    /// <summary>Whether this is a service item.</summary>
    public bool IsService { get; init; }
    /// <summary>True when inventory movement must be recorded.</summary>
    public bool StockTracked { get; init; }
    /// <summary>Default sales ledger.</summary>
    public int? DefaultSalesLedgerId { get; init; }
    /// <summary>Default purchase ledger.</summary>
    public int? DefaultPurchaseLedgerId { get; init; }
    /// <summary>Inventory asset ledger for stock products.</summary>
    public int? InventoryLedgerId { get; init; }
    /// <summary>HSN / SAC code reference.</summary>
    public int? HsnSacId { get; init; }
    /// <summary>Default GST rate.</summary>
    public int? DefaultTaxCodeId { get; init; }
    /// <summary>TAXABLE / EXEMPT / NON_TAXABLE snapshot.</summary>
    public string? TaxabilityType { get; init; }
    /// <summary>EXEMPT flag.</summary>
    public bool IsExempt { get; init; }
    /// <summary>NON_TAXABLE flag.</summary>
    public bool IsNonTaxable { get; init; }
    /// <summary>Default sales discount percentage.</summary>
    public decimal? DefaultSalesDiscountPct { get; init; }
    /// <summary>Default purchase discount percentage.</summary>
    public decimal? DefaultPurchaseDiscountPct { get; init; }
    /// <summary>Maximum allowed discount.</summary>
    public decimal? MaxDiscountPct { get; init; }
    /// <summary>Reorder threshold — blank means no reorder monitoring.</summary>
    public decimal? ReorderLevel { get; init; }
    /// <summary>Opening stock.</summary>
    public decimal? OpeningStock { get; init; }
    /// <summary>Optional product description.</summary>
    public string? Description { get; init; }
    /// <summary>Product image URL / asset reference.</summary>
    public string? ImageUrl { get; init; }
    /// <summary>Barcode.</summary>
    public string? Barcode { get; init; }
    /// <summary>Optional SKU.</summary>
    public string? Sku { get; init; }
    /// <summary>Remarks.</summary>
    public string? Remarks { get; init; }
    /// <summary>Active flag.</summary>
    public bool IsActive { get; init; }
    /// <summary>Main product operational description.</summary>
    public string? ItemNature { get; init; }
    /// <summary>Item Consumption tracking preference.</summary>
    public bool ConsumptionTrackingEnabled { get; init; }
    /// <summary>Goods expense preference method.</summary>
    public string? ExpenseRecognitionMethod { get; init; }
    /// <summary>Direct ordinary expense account preference.</summary>
    public int? ExpenseAccountId { get; init; }
    /// <summary>Operational cost centre preference.</summary>
    public int? DefaultCostCenterId { get; init; }

    /// <summary>
    ///  Product sales authorisation flag. Defaults to true on update payloads
    /// that omit the field.
    /// </summary>
    public bool SaleAllowed { get; init; } = true;

    /// <summary>Row version for optimistic concurrency.</summary>
    public byte[] RowVersion { get; init; } = null!;
}
