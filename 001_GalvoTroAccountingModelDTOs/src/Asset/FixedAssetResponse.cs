/*
 * Carries a read-only snapshot of one fixed asset, pairing related ids with display names and
 * adding depreciation, disposal and row-version fields; every property is init-only, so values are
 * fixed once an object initializer runs.
 */
namespace GalvoTro.Accounting.Model.DTOs.Asset;

/// <summary>
/// As a sealed record, two instances compare equal when every property matches, but the RowVersion
/// array is compared by reference, not by its bytes.
/// </summary>
public sealed record FixedAssetResponse
{
    public int Id {get; init;}
    public int? BranchId { get; init; }
    /// <summary>
    /// The null! initializer only silences the nullable warning and nothing enforces a value, so a
    /// mapper that skips this property leaves it null.
    /// </summary>
    public string AssetCode { get; init; } = null!;
    public string AssetName { get; init; } = null!;
    public int? ProductId { get; init; } 
    public string? ProductName { get; init; } 
    public int? CategoryId { get; init; } 
    public string? CategoryName { get; init; } 
    public int? CostCenterId { get; init; } 
    public string? CostCenterName { get; init; } 
    public int? PurchaseInvoiceId { get; init; } 
    public string? PurchaseInvoiceNo { get; init; } 
    public DateOnly PurchaseDate { get; init; }
    public decimal PurchaseCost { get; init; }
    public decimal SalvageValue { get; init; }
    public int UsefulLifeMonths { get; init; }
    public string DepreciationMethod { get; init; } = null!;
    public decimal? DepreciationRatePercent { get; init; }
    
    // Resolved Account Relationships
    public int? AssetAccountId { get; init; } 
    public string? AssetAccountName { get; init; } 
    public int? DepreciationExpenseAccountId { get; init; } 
    public string? DepreciationExpenseAccountName { get; init; } 
    public int? AccumulatedDepreciationAccountId { get; init; } 
    public string? AccumulatedDepreciationAccountName { get; init; } 
    public int? AcquisitionVoucherId { get; init; } 
    public string? AcquisitionVoucherNo { get; init; } 
    
    public decimal AccumulatedDepreciationValue { get; init; }
    public decimal NetBookValue { get; init; }
    public string Status { get; init; } = null!;
    public DateOnly? DisposalDate { get; init; }
    public decimal? DisposalValue { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
