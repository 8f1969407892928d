/*
 * Carries one dated finance position snapshot as an immutable record of init-only values, compared
 * by value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    // Shared finance intelligence model.
    public sealed record FinancePositionRow
    {
        public DateOnly Date { get; init; }

        public decimal Cash { get; init; }

        public decimal Bank { get; init; }

        /// <summary>
        /// This record does not derive this from Cash and Bank, so whoever builds the row sets each
        /// value separately.
        /// </summary>
        public decimal CashAndBank { get; init; }

        public decimal Receivables { get; init; }

        public decimal Payables { get; init; }

        public decimal NetPosition { get; init; }

        public decimal OverdueReceivable { get; init; }

        public decimal OverduePayable { get; init; }

        public decimal ExpectedCollection { get; init; }

        public decimal ExpectedPayment { get; init; }

        public decimal ProjectedPosition { get; init; }
    }
}
