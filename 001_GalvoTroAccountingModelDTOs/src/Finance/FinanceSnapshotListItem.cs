/*
 * Holds a dated finance snapshot as an immutable record of receivable, payable, cash, bank,
 * expected and overdue totals for list views; the amounts are only carried here, and nothing in
 * the record computes or checks them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Finance;

public sealed record FinanceSnapshotListItem
{
    public int Id { get; init; }

    public DateOnly SnapshotDate { get; init; }

    public decimal TotalReceivables { get; init; }

    public decimal TotalPayables { get; init; }

    public decimal CashBalance { get; init; }

    public decimal BankBalance { get; init; }

    public decimal NetCashPosition { get; init; }

    public decimal ExpectedCollection { get; init; }

    public decimal ExpectedPayment { get; init; }

    public decimal ProjectedCashPosition { get; init; }

    public decimal OverdueReceivable { get; init; }

    public decimal OverduePayable { get; init; }

    /// <summary>
    /// Defaults to "Open" whenever an object initializer omits it.
    /// </summary>
    public string PeriodStatus { get; init; } = "Open";

    public bool IsActive { get; init; }
}
