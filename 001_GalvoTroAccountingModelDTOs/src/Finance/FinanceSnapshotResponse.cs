/*
 * Holds a full finance snapshot as an immutable record: the list item's amounts plus sales,
 * purchase, expense and income totals and a byte array. Amounts are carried as given and are never
 * computed here.
 */
namespace GalvoTro.Accounting.Model.DTOs.Finance;

public sealed record FinanceSnapshotResponse
{
    public int Id { get; init; }

    public DateOnly SnapshotDate { get; init; }

    public decimal TotalReceivables { get; init; }

    public decimal TotalPayables { get; init; }

    public decimal CashBalance { get; init; }

    public decimal BankBalance { get; init; }

    public decimal NetCashPosition { get; init; }

    public decimal TotalSales { get; init; }

    public decimal TotalPurchase { get; init; }

    public decimal TotalExpense { get; init; }

    public decimal TotalIncome { get; init; }

    public decimal ExpectedCollection { get; init; }

    public decimal ExpectedPayment { get; init; }

    public decimal ProjectedCashPosition { get; init; }

    public decimal OverdueReceivable { get; init; }

    public decimal OverduePayable { get; init; }

    public string PeriodStatus { get; init; } = "Open";

    public bool IsActive { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, so two responses whose arrays hold equal
    /// bytes but are separate instances are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
