/*
 * Defines the records used to create, update, return and list auto-posting rules, each mapping a
 * transaction type to a voucher type id. The response's RowVersion bytes come back in the update
 * request alongside the edited fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.PostingRule;

public sealed record AutoPostingRuleResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public string TransactionType { get; init; }
    public int VoucherTypeId { get; init; }
    public string? VoucherTypeName { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}

public sealed record CreateAutoPostingRuleRequest
{
    public string RuleCode { get; init; } = string.Empty;
    public string RuleName { get; init; } = string.Empty;
    public string TransactionType { get; init; } = string.Empty;
    public int VoucherTypeId { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// New rules start active unless the request says otherwise.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateAutoPostingRuleRequest
{
    /// <summary>
    /// Unlike the create request, these fields have no defaults, so omitted strings and RowVersion
    /// stay null.
    /// </summary>
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public string TransactionType { get; init; }
    public int VoucherTypeId { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}

/// <summary>
/// A slimmer view than the response: no company id, voucher type id, description or RowVersion.
/// </summary>
public sealed record AutoPostingRuleListItem
{
    public int Id { get; init; }
    public string RuleCode { get; init; }
    public string RuleName { get; init; }
    public string TransactionType { get; init; }
    public string? VoucherTypeName { get; init; }
    public bool IsActive { get; init; }
}
