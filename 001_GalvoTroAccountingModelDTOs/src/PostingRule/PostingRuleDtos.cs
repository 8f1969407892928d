/*
 * Immutable records that carry posting rule data: a full response, a create request, an update
 * request and a lighter list row. Responses carry the voucher type name next to its id, while
 * requests send only the id.
 */
namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record PostingRuleResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public int VoucherTypeId { get; init; }
    public string VoucherTypeName { get; init; }
    public string TransactionType { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The update request also has a RowVersion, so a client can send back the value it read here.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreatePostingRuleRequest
{
    /// <summary>
    /// Unset strings become empty rather than null here, unlike the update request, whose strings
    /// have no initializer and stay null.
    /// </summary>
    public string RuleCode { get; init; } = string.Empty;
    public string RuleName { get; init; } = string.Empty;
    public int VoucherTypeId { get; init; }
    public string TransactionType { get; init; } = string.Empty;
    public string? Description { get; init; }
    /// <summary>
    /// A rule created without this flag starts active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdatePostingRuleRequest
{
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public int VoucherTypeId { get; init; }
    public string TransactionType { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

/// <summary>
/// Same fields as the response, minus company, voucher type id, description and row version.
/// </summary>
public sealed record PostingRuleListItem
{
    public int Id { get; init; }
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public string VoucherTypeName { get; init; }
    public string TransactionType { get; init; }
    public bool IsActive { get; init; }
}
