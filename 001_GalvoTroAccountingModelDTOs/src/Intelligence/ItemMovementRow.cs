/*
 * Holds one item's figures for a profitability and inventory-turnover report as a record with
 * init-only properties, set only through object initializers; it has no logic, so every amount,
 * percentage and ordering comes from the code that fills it.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>One item-wise profitability + inventory-turnover row.</summary>
public sealed record ItemMovementRow
{
    public int ItemId { get; init; }
    public string ItemNo { get; init; }
    public string ItemGroup { get; init; }
    public string ItemName { get; init; }
    public string BrandMake { get; init; }
    public decimal OpeningQty { get; init; }
    /// <summary>
    /// Unlike the quantities, this amount and the profit, holding-day and label fields are
    /// nullable, so a row may lack them.
    /// </summary>
    public decimal? OpeningAmount { get; init; }
    public decimal PurchaseQty { get; init; }
    public decimal PurchaseAmount { get; init; }
    public decimal SalesQty { get; init; }
    public decimal SalesAmount { get; init; }
    public decimal? GrossProfit { get; init; }
    public decimal? GrossProfitPct { get; init; }
    public decimal? AvgHoldingDays { get; init; }
    public string? Class { get; init; }
    public string? ActionRequired { get; init; }
    public decimal ClosingQty { get; init; }
    public string? DataNote { get; init; }
    public int Seq { get; init; }
}
