/*
 * Immutable result shape for an income entry: the request fields plus display names for the head,
 * account and category, voucher links, approval, cancellation and reversal details, and row
 * version bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

public sealed record IncomeEntryResponse
{
    public int Id { get; init; }

    public DateOnly EntryDate { get; init; }

    public int IncomeHeadId { get; init; }

    /// <summary>
    /// Declared non-nullable but initialised with null!, so it holds null unless assigned when the
    /// record is built.
    /// </summary>
    public string IncomeHeadName { get; init; } = null!;

    public int? CashBankAccountId { get; init; }

    public string? CashBankAccountName { get; init; }

    public decimal Amount { get; init; }

    public int? CashFlowCategoryId { get; init; }

    public string? CashFlowCategoryName { get; init; }

    public string? ReferenceNo { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Separate from ReceiptMode, though both start as "Received" when not set.
    /// </summary>
    public string Status { get; init; } = "Received";

    public int? VoucherId { get; init; }

    public string? VoucherNo { get; init; }

    public string ReceiptMode { get; init; } = "Received";

    public DateOnly? DueDate { get; init; }

    public string? ApprovalStatus { get; init; }

    public DateTime? CancelledOn { get; init; }

    public string? CancelledBy { get; init; }

    public DateTime? ReversedOn { get; init; }

    public string? ReversedBy { get; init; }

    public int? ReversalVoucherId { get; init; }

    public bool IsRecurringGenerated { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Also null! by default; nothing here gives it a value.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
