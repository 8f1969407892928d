namespace GalvoTro.Accounting.Model.DTOs.Accounting;

/// <summary>
/// Update a posting rule (header only — rule code is not part of the update).
/// </summary>
public sealed record UpdatePostingRuleRequest
{
    /// <summary>
    /// Required even though only the header changes; the rule code cannot be renamed through this
    /// request.
    /// </summary>
    public required string RuleName { get; init; }
    public string? TransactionType { get; init; }
    public string? Description { get; init; }

    /// <summary>
    /// Concurrency token of the row being updated.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}

/// <summary>
/// Compact row for the rule list.
/// </summary>
public sealed record PostingRuleListItem
{
    public int Id { get; init; }
    /// <summary>
    /// Text fields default to empty, so a list row never carries null for them; only
    /// TransactionType may.
    /// </summary>
    public string RuleCode { get; init; } = string.Empty;
    public string RuleName { get; init; } = string.Empty;
    public string VoucherTypeName { get; init; } = string.Empty;
    public string? TransactionType { get; init; }
    public bool IsActive { get; init; }
}

/// <summary>
/// A posting rule line — resolves a ledger account (by explicit id or by
/// <c>LedgerAccountResolveType</c>), a debit/credit side, and an amount source key.
/// </summary>
public sealed record PostingRuleLineResponse
{
    public int Id { get; init; }
    public int PostingRuleId { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public string? LedgerAccountResolveType { get; init; }
    public string DebitCreditFlag { get; init; }
    public string? AmountSource { get; init; }
    /// <summary>
    /// Orders the lines within one rule.
    /// </summary>
    public int SortOrder { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; }
}

public sealed record CreatePostingRuleLineRequest
{
    /// <summary>
    /// Set only on create; the update request has no rule id, so a line stays with its rule.
    /// </summary>
    public required int PostingRuleId { get; init; }
    public int? LedgerAccountId { get; init; }
    /// <summary>Symbolic resolver for the ledger account.</summary>
    public string? LedgerAccountResolveType { get; init; }
    /// <summary>Debit/credit flag.</summary>
    public required string DebitCreditFlag { get; init; }
    /// <summary>Amount source key.</summary>
    public string? AmountSource { get; init; }
    public int SortOrder { get; init; }
    public string? Description { get; init; }
}

public sealed record UpdatePostingRuleLineRequest
{
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountResolveType { get; init; }
    /// <summary>
    /// Omitted optional members arrive as null and SortOrder as 0; this request cannot mark a field
    /// as unchanged.
    /// </summary>
    public required string DebitCreditFlag { get; init; }
    public string? AmountSource { get; init; }
    public int SortOrder { get; init; }
    public string? Description { get; init; }
    /// <summary>Concurrency token — same contract as UpdatePostingRuleRequest.</summary>
    public required byte[] RowVersion { get; init; }
}
