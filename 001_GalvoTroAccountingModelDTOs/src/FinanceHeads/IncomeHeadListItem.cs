/*
 * Holds one read-only row of an income head listing, showing parent, ledger account and cash flow
 * category by name, where parent and category may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// List row for income heads.
/// </summary>
public sealed record IncomeHeadListItem
{
    public int Id { get; init; }
    public string HeadCode { get; init; }
    public string HeadName { get; init; }
    public string? ParentName { get; init; }
    public string LedgerAccountName { get; init; }
    public string? CashFlowCategoryName { get; init; }
    public bool IsRecurring { get; init; }
    public bool ApprovalRequired { get; init; }
    public bool IsActive { get; init; }
}
