namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// Request DTO for creating a new expense head with COA and cash-flow mappings.
/// </summary>
public sealed record CreateExpenseHeadRequest
{
    /// <summary>Unique expense head code.</summary>
    public required string HeadCode { get; init; }

    /// <summary>Expense head name.</summary>
    public required string HeadName { get; init; }

    /// <summary>Optional parent expense head ID for hierarchical tree structures.</summary>
    public int? ParentId { get; init; }

    /// <summary>Optional description of the head.</summary>
    public string? Description { get; init; }

    /// <summary>Mapped ledger account ID, or null to record without header mapping.</summary>
    public int? LedgerAccountId { get; init; }

    /// <summary>New ledger account code to create if LedgerAccountId is null.</summary>
    public string? NewLedgerAccountCode { get; init; }

    /// <summary>New ledger account name to create if LedgerAccountId is null.</summary>
    public string? NewLedgerAccountName { get; init; }

    /// <summary>Mapped cash-flow category ID, or null to skip cash-flow mapping.</summary>
    public int? CashFlowCategoryId { get; init; }

    /// <summary>Whether invoices under this head normally carry GST (default false).</summary>
    public bool IsGstApplicable { get; init; }

    /// <summary>Whether invoices under this head normally carry TDS (default false).</summary>
    public bool IsTdsApplicable { get; init; }

    /// <summary>Whether this expense is a recurring subscription/utility/payroll pattern.</summary>
    public bool IsRecurring { get; init; }

    /// <summary>Optional recurring default amount.</summary>
    public decimal? DefaultAmount { get; init; }

    /// <summary>Recurring frequency label when IsRecurring is true, such as Monthly.</summary>
    public string? Frequency { get; init; }

    /// <summary>Recurring due/renewal day-of-month, such as 30 for eWAY Bill.</summary>
    public int? DueDay { get; init; }

    /// <summary>Whether payment workflow for this head requires business approval.</summary>
    public bool ApprovalRequired { get; init; }

    /// <summary>Whether the expense head is active (default true).</summary>
    public bool IsActive { get; init; } = true;
}
