/*
 * Immutable row pairing a year and month with a total amount.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record ConsumptionCostTrendItem
{
    public int Year { get; init; }

    public int Month { get; init; }

    public decimal TotalAmount { get; init; }
}
