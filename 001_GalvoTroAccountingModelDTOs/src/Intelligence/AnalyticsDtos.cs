/*
 * Immutable result rows for intelligence analytics: target against actual per period, spend
 * breakdowns, and vendor concentration. They hold values only, so every derived figure (variance,
 * shares, cumulative and growth percentages, risk) comes from whoever builds the row, and nothing
 * checks it against the other fields.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    /// <summary>
    /// Being a record with init-only properties, rows with equal values compare equal, and a
    /// with-expression is the way to get an altered copy.
    /// </summary>
    public sealed record TargetActualRow
    {
        public string Label { get; init; }
        public DateOnly PeriodStart { get; init; }
        public decimal Target { get; init; }
        public decimal Actual { get; init; }
        public decimal Variance { get; init; }
        public decimal AchievementPct { get; init; }
        public decimal ProfitTarget { get; init; }
        public decimal ProfitActual { get; init; }
        public decimal CumulativeTarget { get; init; }
        public decimal CumulativeActual { get; init; }
    }

    public sealed record SpendRow
    {
        /// <summary>
        /// Nullable, unlike VendorId, so a spend row can be built without an id.
        /// </summary>
        public int? Id { get; init; }
        public string Name { get; init; }
        public int Invoices { get; init; }
        public decimal Quantity { get; init; }
        public decimal GrossValue { get; init; }
        public decimal Discount { get; init; }
        public decimal Spend { get; init; }
        public decimal AvgRate { get; init; }
        public decimal SharePct { get; init; }
        public decimal CumulativePct { get; init; }
        public string Class { get; init; }
        public decimal PreviousSpend { get; init; }
        public decimal GrowthPct { get; init; }
    }

    public sealed record VendorConcentrationRow
    {
        public int Rank { get; init; }
        public int VendorId { get; init; }
        public string Vendor { get; init; }
        public int Invoices { get; init; }
        public int Products { get; init; }
        public decimal Spend { get; init; }
        public decimal SharePct { get; init; }
        public decimal CumulativePct { get; init; }
        public decimal PreviousSharePct { get; init; }
        public int SoleSourceProducts { get; init; }
        public decimal SoleSourceSpend { get; init; }
        public decimal Outstanding { get; init; }
        /// <summary>
        /// Risk and Class are plain strings, so the type enforces no fixed set of values, and
        /// either stays null when unset.
        /// </summary>
        public string Risk { get; init; }
    }
}
