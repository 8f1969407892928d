/*
 * Input for creating a rule line, checked through DataAnnotations attributes; unlike the update
 * request, it has no Id or RowVersion.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record CreateAutoPostingRuleLineRequest
{
    public int? LedgerAccountId { get; init; }

    [Required]
    [MaxLength(50)]
    public string LedgerResolveType { get; init; } = null!;

    [Required]
    [RegularExpression("^(Debit|Credit)$")]
    public string DebitCreditFlag { get; init; } = null!;

    [Required]
    [MaxLength(50)]
    public string AmountSource { get; init; } = null!;

    public int SortOrder { get; init; }

    [MaxLength(500)]
    public string? Description { get; init; }

    /// <summary>
    /// A request that omits IsActive creates an active line.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
