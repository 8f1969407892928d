/*
 * Carries one row of discount and margin figures. Its init-only properties fix every value when
 * the row is built, and record equality compares all of them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Discount and margin figures, per row.</summary>
public sealed record DiscountAnalysisRow
{
    /// <summary>
    /// null! only silences the nullable warning, so Name stays null unless an initializer sets it.
    /// </summary>
    public string Name { get; init; } = null!;
    public int Lines { get; init; }
    public decimal GrossValue { get; init; }
    public decimal Discount { get; init; }
    public decimal DiscountPct { get; init; }
    public decimal ManualDiscount { get; init; }
    /// <summary>Manual share of the total discount.</summary>
    public decimal ManualSharePct { get; init; }
    public decimal NetRevenue { get; init; }
    public decimal GrossProfit { get; init; }
    public decimal MarginPct { get; init; }
}
