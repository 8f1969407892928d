/*
 * Immutable request and response records for income bookkeeping: an edited income entry whose
 * fields are checked by data annotation attributes, a flattened row for listing entries, and an
 * income head with its linked names.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

public sealed record UpdateIncomeEntryRequest
{
    [Required]
    public DateOnly EntryDate { get; init; }

    /// <summary>
    /// A minimum of 1 rejects the default 0, so an unset head id fails validation.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int IncomeHeadId { get; init; }

    public int? CashBankAccountId { get; init; }

    /// <summary>
    /// Bounds are parsed as decimal, so 0.01 up to 999999999999999 passes, while zero or negatives
    /// fail.
    /// </summary>
    [Range(typeof(decimal), "0.01", "999999999999999")]
    public decimal Amount { get; init; }

    public int? CashFlowCategoryId { get; init; }
    [MaxLength(120)]
    public string? ReferenceNo { get; init; }
    [MaxLength(500)]
    public string? Remarks { get; init; }
    [MaxLength(30)]
    public string? ReceiptMode { get; init; } = "Received";
    public DateOnly? DueDate { get; init; }
    public bool IsActive { get; init; } = true;
    /// <summary>
    /// The type is nullable, so the record can be built without it, but validation fails while it
    /// is null.
    /// </summary>
    [Required]
    public byte[]? RowVersion { get; init; }
}

public sealed record IncomeEntryListItem
{
    public int Id { get; init; }
    public DateOnly EntryDate { get; init; }
    /// <summary>
    /// null! only silences the nullable warning, so an unset name is still null at run time.
    /// </summary>
    public string IncomeHeadName { get; init; } = null!;
    public string? CashBankAccountName { get; init; }
    public decimal Amount { get; init; }
    public string Status { get; init; } = null!;
    public string? ReceiptMode { get; init; } = "Received";
    public DateOnly? DueDate { get; init; }
    public bool IsRecurringGenerated { get; init; }
    public bool IsActive { get; init; }
}

public sealed record IncomeHeadResponse
{
    public int Id { get; init; }
    public string HeadCode { get; init; } = null!;
    public string HeadName { get; init; } = null!;
    public int? ParentId { get; init; }
    public string? ParentName { get; init; }
    public string? Description { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public int? CashFlowCategoryId { get; init; }
    public string? CashFlowCategoryName { get; init; }
    public bool IsGstApplicable { get; init; }
    public bool IsTdsApplicable { get; init; }
    public bool IsRecurring { get; init; }
    public decimal? DefaultAmount { get; init; }
    public string? Frequency { get; init; }
    public int? DueDay { get; init; }
    public bool ApprovalRequired { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
