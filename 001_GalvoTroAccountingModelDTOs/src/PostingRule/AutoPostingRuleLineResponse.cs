/*
 * Full view of a single auto-posting rule line, including its parent rule id, its description and
 * the RowVersion byte array that the update request requires back, non-empty.
 */
namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record AutoPostingRuleLineResponse
{
    public int Id { get; init; }
    public int AutoPostingRuleId { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public string LedgerResolveType { get; init; } = null!;
    public string DebitCreditFlag { get; init; } = null!;
    public string AmountSource { get; init; } = null!;
    public int SortOrder { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}
