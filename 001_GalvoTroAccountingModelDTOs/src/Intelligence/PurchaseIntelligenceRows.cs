/*
 * Defines three immutable result shapes for purchase analysis: product price movement, vendor
 * discounts and vendor delivery timing. They carry only init-only data and no behaviour, so
 * whatever builds them computes every figure, and as sealed records two rows with equal values
 * compare equal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Rates, quantity and percentages are decimal, so they keep exact base-10 digits rather than
/// binary floating-point approximations.
/// </summary>
public sealed record PriceVarianceRow
{
    public int ProductId { get; init; }
    public string Product { get; init; }
    public int Purchases { get; init; }
    public int Vendors { get; init; }
    public decimal Quantity { get; init; }
    public decimal FirstRate { get; init; }
    public decimal LastRate { get; init; }
    public decimal AvgRate { get; init; }
    public decimal MinRate { get; init; }
    public decimal MaxRate { get; init; }
    public decimal LastVsAvgPct { get; init; }
    public decimal ChangePct { get; init; }
    public decimal PreviousAvgRate { get; init; }
    public decimal PeriodChangePct { get; init; }
    public decimal ExtraCost { get; init; }
    public string Flag { get; init; }
}

/// <summary>
/// A row built without initializers has Name null and every numeric member zero.
/// </summary>
public sealed record VendorDiscountRow
{
    public string Name { get; init; }
    public int Lines { get; init; }
    public decimal GrossValue { get; init; }
    public decimal Discount { get; init; }
    public decimal DiscountPct { get; init; }
    public decimal NetSpend { get; init; }
    public decimal PreviousDiscountPct { get; init; }
    public decimal DiscountPctChange { get; init; }
}

/// <summary>
/// Day minimums and maximums are int, while AvgLeadDays, AvgDaysLate and OnTimePct are decimal so
/// averages keep their fractional part.
/// </summary>
public sealed record VendorLeadTimeRow
{
    public int VendorId { get; init; }
    public string Vendor { get; init; }
    public int Orders { get; init; }
    public int Delivered { get; init; }
    public int OpenOrders { get; init; }
    public decimal OpenValue { get; init; }
    public decimal AvgLeadDays { get; init; }
    public int MinLeadDays { get; init; }
    public int MaxLeadDays { get; init; }
    public int OnTimeCount { get; init; }
    public decimal OnTimePct { get; init; }
    public decimal AvgDaysLate { get; init; }
    public string Rating { get; init; }
}
