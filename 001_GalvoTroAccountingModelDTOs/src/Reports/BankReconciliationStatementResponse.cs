namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Bank Reconciliation Statement (BRS) of one bank account as of a date:
/// the book balance, the bank balance and the items that reconcile them.
/// </summary>
public sealed record BankReconciliationStatementResponse
{
    /// <summary>
    /// The ledger account the statement is drawn for.
    /// </summary>
    public int BankAccountId { get; init; }

    /// <summary>
    /// The account's name.
    /// </summary>
    public string BankAccountName { get; init; } = null!;

    /// <summary>
    /// The statement date.
    /// </summary>
    public DateOnly AsOfDate { get; init; }

    /// <summary>
    /// The closing balance as shown in the books on the statement date.
    /// </summary>
    public decimal BalanceAsPerBook { get; init; }

    /// <summary>
    /// The balance as shown on the bank statement.
    /// </summary>
    public decimal BalanceAsPerBank { get; init; }

    /// <summary>
    /// The closing balance printed on the bank statement, where there is one.
    /// </summary>
    public decimal? StatementClosingBalance { get; init; }

    /// <summary>
    /// The difference against the statement's closing balance, where there
    /// is one.
    /// </summary>
    public decimal? Variance { get; init; }

    /// <summary>
    /// Unpresented cheques, as deductions.
    /// </summary>
    public IReadOnlyList<BrsReconcilingItem> ChequesIssuedNotPresented { get; init; } = Array.Empty<BrsReconcilingItem>();

    /// <summary>
    /// Deposits not yet credited by the bank, as additions.
    /// </summary>
    public IReadOnlyList<BrsReconcilingItem> DepositsNotCleared { get; init; } = Array.Empty<BrsReconcilingItem>();
}
