/*
 * Immutable records carry stock transaction data in two shapes. The read record pairs product,
 * warehouse and location ids with nullable display names. The create record omits Id and CompanyId
 * but adds batch and serial numbers that the read record does not return.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

// ── Read Response ──
public sealed record StockTransactionResponse
{
    /// <summary>
    /// The create request has no Id property, so a caller cannot supply this value when creating.
    /// </summary>
    public long Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public int ProductId { get; init; }
    public string? ProductName { get; init; }
    public int WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public int? StockLocationId { get; init; }
    public string? StockLocationName { get; init; }
    public string TransactionType { get; init; }
    public DateTime TransactionDate { get; init; }
    public string? ReferenceDocumentType { get; init; }
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Amount { get; init; }
    public decimal? BalanceQuantity { get; init; }
    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

// ── Create Request ──
public sealed record CreateStockTransactionRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public int? StockLocationId { get; init; }
    public string TransactionType { get; init; } = string.Empty;
    /// <summary>
    /// Set when the record is constructed, so a request that omits the date gets the UTC time of
    /// its creation rather than DateTime's minimum value.
    /// </summary>
    public DateTime TransactionDate { get; init; } = DateTime.UtcNow;
    public string? ReferenceDocumentType { get; init; }
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Amount { get; init; }
    public decimal? BalanceQuantity { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// New transactions start active unless the caller sets this to false.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? BatchNo { get; init; }
    public string? SerialNo { get; init; }
}
