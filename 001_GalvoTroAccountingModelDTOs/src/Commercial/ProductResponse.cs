/*
 * Holds one product's settings as an immutable record: identity, category and unit, default
 * ledgers, tax classification, discount limits, stock levels, expense handling and sale
 * permission. Each linked entity appears as a nullable id paired with a nullable display name or
 * code.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// Being a record, two instances are equal when every property is equal, and with-expressions
/// produce modified copies.
/// </summary>
public sealed record ProductResponse
{
    public int Id { get; init; }
    /// <summary>
    /// The null-forgiving default only silences nullable warnings; this stays null unless an object
    /// initializer sets it.
    /// </summary>
    public string ProductCode { get; init; } = null!;
    public string ProductName { get; init; } = null!;
    public int? CategoryId { get; init; }
    public string? CategoryName { get; init; }
    public int? UomId { get; init; }
    public string? UomName { get; init; }
    public string ProductType { get; init; } = null!;
    public bool IsService { get; init; }
    public bool StockTracked { get; init; }
    public int? DefaultSalesLedgerId { get; init; }
    public string? DefaultSalesLedgerName { get; init; }
    public int? DefaultPurchaseLedgerId { get; init; }
    public string? DefaultPurchaseLedgerName { get; init; }
    public int? InventoryLedgerId { get; init; }
    public string? InventoryLedgerName { get; init; }
    public int? HsnSacId { get; init; }
    public string? HsnSacCode { get; init; }
    public int? DefaultTaxCodeId { get; init; }
    public string? DefaultTaxCodeName { get; init; }
    public string TaxabilityType { get; init; } = null!;
    public bool IsExempt { get; init; }
    public bool IsNonTaxable { get; init; }
    public decimal? DefaultSalesDiscountPct { get; init; }
    public decimal? DefaultPurchaseDiscountPct { get; init; }
    public decimal? MaxDiscountPct { get; init; }
    public decimal? ReorderLevel { get; init; }
    public decimal? OpeningStock { get; init; }
    public string? Description { get; init; }
    public string? ImageUrl { get; init; }
    public string? Barcode { get; init; }
    public string? Sku { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public string ItemNature { get; init; } = null!;
    public bool ConsumptionTrackingEnabled { get; init; }
    public string? ExpenseRecognitionMethod { get; init; }
    public int? ExpenseAccountId { get; init; }
    public string? ExpenseAccountName { get; init; }
    public int? DefaultCostCenterId { get; init; }
    public string? DefaultCostCenterName { get; init; }
    public bool SaleAllowed { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, not by content, and a with-expression copy
    /// shares the same array instance.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
