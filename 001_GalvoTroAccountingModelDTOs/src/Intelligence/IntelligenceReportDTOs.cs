/*
 * Defines four immutable row shapes for intelligence reports: unmatched bank lines, payment
 * gateway settlements, cost centre totals and inventory batches. Each is a sealed record with
 * init-only properties, so values are set once in an object initializer and two rows with equal
 * fields compare equal. The records hold no logic; whatever builds the reports supplies every
 * value.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    // Bank Reconciliation Intelligence
    public sealed record BankUnmatchedRow
    {
        public int Id { get; init; }
        public DateOnly Date { get; init; }
        public string Account { get; init; }
        public string Description { get; init; }
        public string Reference { get; init; }
        public decimal Debit { get; init; }
        public decimal Credit { get; init; }
        public string MatchStatus { get; init; }
        public string ReviewStatus { get; init; }
        public string Suggestion { get; init; }
        /// <summary>
        /// AgeDays is stored, not computed, so it stays as it was when the row was built.
        /// </summary>
        public int AgeDays { get; init; }
    }

    // M-PESA / Gateway Settlement Intelligence
    public sealed record GatewaySettlementRow
    {
        public int Id { get; init; }
        public DateOnly Date { get; init; }
        public string OrderId { get; init; }
        public string TransactionId { get; init; }
        public string Customer { get; init; }
        /// <summary>
        /// A single signed-free Amount, unlike the Debit and Credit pair on bank rows.
        /// </summary>
        public decimal Amount { get; init; }
        public string Status { get; init; }
        public string Invoice { get; init; }
        public string Books { get; init; }
        public int AgeDays { get; init; }
    }

    // Cost Centre and Branch Profitability
    public sealed record CostCentreRow
    {
        /// <summary>
        /// Only this Id is nullable, so a cost centre row can exist without one.
        /// </summary>
        public int? Id { get; init; }
        public string CostCentre { get; init; }
        public string Parent { get; init; }
        public int Lines { get; init; }
        public decimal Debit { get; init; }
        public decimal Credit { get; init; }
        public decimal Net { get; init; }
        public decimal SharePct { get; init; }
    }

    // Batch Expiry and Inventory Batch Register
    public sealed record BatchExpiryRow
    {
        public int Id { get; init; }
        public string Product { get; init; }
        public string Batch { get; init; }
        public string Serial { get; init; }
        public string Warehouse { get; init; }
        public decimal Quantity { get; init; }
        /// <summary>
        /// Manufactured, Expiry and DaysToExpiry may be null, so readers must check before doing
        /// date arithmetic.
        /// </summary>
        public DateOnly? Manufactured { get; init; }
        public DateOnly? Expiry { get; init; }
        public int? DaysToExpiry { get; init; }
        public string Bucket { get; init; }
        public string Status { get; init; }
    }
}
