/*
 * Summary of one auto-posting rule line for lists: it pairs the ledger account id with its name
 * and leaves out description, parent rule id and RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record AutoPostingRuleLineListItem
{
    public int Id { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public string LedgerResolveType { get; init; } = null!;
    public string DebitCreditFlag { get; init; } = null!;
    public string AmountSource { get; init; } = null!;
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
}
