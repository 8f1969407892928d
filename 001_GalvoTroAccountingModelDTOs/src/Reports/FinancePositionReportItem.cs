/*
 * Immutable record holding one dated snapshot of cash, bank, receivable and payable balances.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record FinancePositionReportItem
{
    public DateOnly SnapshotDate { get; init; }

    public decimal CashBalance { get; init; }
    public decimal BankBalance { get; init; }

    public decimal TotalReceivables { get; init; }
    public decimal TotalPayables { get; init; }

    /// <summary>
    /// Stored as given, not computed here from the balances above.
    /// </summary>
    public decimal NetCashPosition { get; init; }
}
