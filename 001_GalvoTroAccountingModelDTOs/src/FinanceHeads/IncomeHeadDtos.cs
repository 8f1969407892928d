/*
 * Immutable, init-only request shapes for creating and updating an income head; both carry the
 * same fields, except that the update adds a RowVersion byte array and gives IsActive no default.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

public sealed record CreateIncomeHeadRequest
{
    /// <summary>
    /// The null! initializer only silences nullable warnings, so an omitted HeadCode or HeadName
    /// stays null at runtime.
    /// </summary>
    public string HeadCode { get; init; } = null!;
    public string HeadName { get; init; } = null!;
    public int? ParentId { get; init; }
    public string? Description { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? NewLedgerAccountCode { get; init; }
    public string? NewLedgerAccountName { get; init; }
    public int? CashFlowCategoryId { get; init; }
    public bool IsGstApplicable { get; init; }
    public bool IsTdsApplicable { get; init; }
    public bool IsRecurring { get; init; }
    public decimal? DefaultAmount { get; init; }
    public string? Frequency { get; init; }
    public int? DueDay { get; init; }
    public bool ApprovalRequired { get; init; }
    /// <summary>
    /// Defaults to true, so a create request that omits IsActive describes an active head.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateIncomeHeadRequest
{
    public string HeadCode { get; init; } = null!;
    public string HeadName { get; init; } = null!;
    public int? ParentId { get; init; }
    public string? Description { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? NewLedgerAccountCode { get; init; }
    public string? NewLedgerAccountName { get; init; }
    public int? CashFlowCategoryId { get; init; }
    public bool IsGstApplicable { get; init; }
    public bool IsTdsApplicable { get; init; }
    public bool IsRecurring { get; init; }
    public decimal? DefaultAmount { get; init; }
    public string? Frequency { get; init; }
    public int? DueDay { get; init; }
    public bool ApprovalRequired { get; init; }
    /// <summary>
    /// Has no default, unlike the create request, so an omitted IsActive becomes false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// An omitted RowVersion is null here, despite the non-nullable type.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
