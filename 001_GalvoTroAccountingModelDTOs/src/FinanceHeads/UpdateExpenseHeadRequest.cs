using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// Request payload for updating an existing Expense Head (PDF §11.3).
/// </summary>
public sealed record UpdateExpenseHeadRequest
{
    /// <summary>
    /// Only letters A–Z, with single hyphens between groups. "EDU-TNSCERT" passes; "edu-x", "EDU1"
    /// and "EDU-" fail. The 2–30 length limit is checked separately.
    /// </summary>
    [Required]
    [StringLength(30, MinimumLength = 2)]
    [RegularExpression(@"^[A-Z]+(-[A-Z]+)*$",
        ErrorMessage = "Head code must be UPPER-CASE with hyphen separators (e.g. EDU-TNSCERT).")]
    public string HeadCode { get; init; } = null!;

    [Required]
    [StringLength(200, MinimumLength = 2)]
    public string HeadName { get; init; } = null!;

    public int? ParentId { get; init; }

    [StringLength(500)]
    public string? Description { get; init; }

    /// <summary>Optional existing LedgerAccountId. Mutually exclusive with New* fields.</summary>
    public int? LedgerAccountId { get; init; }

    /// <summary>Optional new ledger code (only if LedgerAccountId is null).</summary>
    [StringLength(30)]
    public string? NewLedgerAccountCode { get; init; }

    /// <summary>Optional new ledger name (only if LedgerAccountId is null).</summary>
    [StringLength(100)]
    public string? NewLedgerAccountName { get; init; }

    public int? CashFlowCategoryId { get; init; }
    /// <summary>
    /// These flags are non-nullable, so any left out of the payload arrive as false, IsActive
    /// included. Callers must resend the current values.
    /// </summary>
    public bool IsGstApplicable { get; init; }
    public bool IsTdsApplicable { get; init; }
    public bool IsRecurring { get; init; }
    public decimal? DefaultAmount { get; init; }

    [StringLength(15)]
    public string? Frequency { get; init; }

    /// <summary>
    /// A null DueDay skips the range check. Only a supplied day must fall within 1–31.
    /// </summary>
    [Range(1, 31)]
    public int? DueDay { get; init; }

    public bool ApprovalRequired { get; init; }
    public bool IsActive { get; init; }

    /// <summary>Concurrency token (RowVersion) — required for update.</summary>
    [Required]
    public byte[] RowVersion { get; init; } = null!;
}
