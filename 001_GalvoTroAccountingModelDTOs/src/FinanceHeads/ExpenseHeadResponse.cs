namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// Response DTO for an expense head with its mapped ledger account and cash flow category.
/// </summary>
public sealed record ExpenseHeadResponse
{
    /// <summary>Expense head ID.</summary>
    public int Id { get; init; }

    /// <summary>Unique expense head code.</summary>
    public required string HeadCode { get; init; }

    /// <summary>Expense head name.</summary>
    public required string HeadName { get; init; }

    /// <summary>Optional parent expense head ID.</summary>
    public int? ParentId { get; init; }

    /// <summary>Optional parent expense head name.</summary>
    public string? ParentName { get; init; }

    /// <summary>Optional expense head description.</summary>
    public string? Description { get; init; }

    /// <summary>Mapped ledger account ID for posting.</summary>
    public int? LedgerAccountId { get; init; }

    /// <summary>Mapped ledger account display code/name.</summary>
    public string? LedgerAccountName { get; init; }

    /// <summary>Mapped cash-flow category ID for reporting.</summary>
    public int? CashFlowCategoryId { get; init; }

    /// <summary>Mapped cash-flow category display name.</summary>
    public string? CashFlowCategoryName { get; init; }

    /// <summary>Whether GST is applicable by default.</summary>
    public bool IsGstApplicable { get; init; }

    /// <summary>Whether TDS is applicable by default.</summary>
    public bool IsTdsApplicable { get; init; }

    /// <summary>Whether this expense is a recurring subscription/utility/payroll pattern.</summary>
    public bool IsRecurring { get; init; }

    /// <summary>Optional recurring default amount.</summary>
    public decimal? DefaultAmount { get; init; }

    /// <summary>Recurring frequency label when recurring.</summary>
    public string? Frequency { get; init; }

    /// <summary>Recurring due/renewal day-of-month when recurring.</summary>
    public int? DueDay { get; init; }

    /// <summary>Whether payment workflow requires business approval.</summary>
    public bool ApprovalRequired { get; init; }

    /// <summary>Whether the expense head is active.</summary>
    public bool IsActive { get; init; }

    /// <summary>Optimistic concurrency row version.</summary>
    public byte[]? RowVersion { get; init; }
}
