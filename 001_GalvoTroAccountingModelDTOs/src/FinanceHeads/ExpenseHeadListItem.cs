/*
 * Immutable row for a flat expense-head list that carries display names of the parent, ledger
 * account and cash-flow category instead of their ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>Read model for the Expense Head list (PDF §11.6 flat-list fallback).</summary>
public sealed record ExpenseHeadListItem
{
    public int Id { get; init; }
    /// <summary>
    /// The null! default only silences nullable warnings, so whatever builds this row must set the
    /// code, name and ledger account name itself.
    /// </summary>
    public string HeadCode { get; init; } = null!;
    public string HeadName { get; init; } = null!;
    public string? ParentName { get; init; }
    public string LedgerAccountName { get; init; } = null!;
    public string? CashFlowCategoryName { get; init; }
    public bool IsRecurring { get; init; }
    public bool ApprovalRequired { get; init; }
    public bool IsActive { get; init; }
}
