/*
 * Input for changing a rule line; it repeats the create request's checks and also requires
 * RowVersion.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record UpdateAutoPostingRuleLineRequest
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
    /// No true default here, so a body that omits IsActive carries false.
    /// </summary>
    public bool IsActive { get; init; }

    [Required]
    [MinLength(1)]
    public byte[] RowVersion { get; init; } = null!;
}
