/*
 * Request and response records for fixed assets: one for creating an asset, one for updating it,
 * and a read-only row for lists. The update record leaves out the product, purchase date, purchase
 * cost and both account ids, so only the create record carries those. The update record alone
 * carries a row-version byte array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Asset;

public sealed record CreateFixedAssetRequest
{
    public int? BranchId { get; init; }
    /// <summary>
    /// The null! initializer silences nullable warnings without giving a value, so this stays null
    /// unless the caller sets it.
    /// </summary>
    public string AssetCode { get; init; } = null!;
    public string AssetName { get; init; } = null!;
    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? CostCenterId { get; init; }
    public DateOnly PurchaseDate { get; init; }
    public decimal PurchaseCost { get; init; }
    public decimal SalvageValue { get; init; }
    public int UsefulLifeMonths { get; init; }
    /// <summary>
    /// Callers that omit the method get "StraightLine".
    /// </summary>
    public string DepreciationMethod { get; init; } = "StraightLine";
    public decimal? DepreciationRatePercent { get; init; }
    public int? AssetAccountId { get; init; }
    public int? DepreciationExpenseAccountId { get; init; }
    /// <summary>
    /// New assets default to active when the flag is omitted.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateFixedAssetRequest
{
    public int? BranchId { get; init; }
    public string AssetCode { get; init; } = null!;
    public string AssetName { get; init; } = null!;
    public int? CategoryId { get; init; }
    public int? CostCenterId { get; init; }
    public decimal SalvageValue { get; init; }
    public int UsefulLifeMonths { get; init; }
    public string DepreciationMethod { get; init; } = "StraightLine";
    public decimal? DepreciationRatePercent { get; init; }
    /// <summary>
    /// Unlike the create record, this has no initializer, so an omitted flag reads as false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record FixedAssetListItem
{
    public int Id { get; init; }
    public string AssetCode { get; init; } = null!;
    public string AssetName { get; init; } = null!;
    public string? CategoryName { get; init; }
    public string? CostCenterName { get; init; }
    public DateOnly PurchaseDate { get; init; }
    public decimal PurchaseCost { get; init; }
    public decimal AccumulatedDepreciationValue { get; init; }
    public decimal NetBookValue { get; init; }
    public string Status { get; init; } = null!;
    public bool IsActive { get; init; }
}
