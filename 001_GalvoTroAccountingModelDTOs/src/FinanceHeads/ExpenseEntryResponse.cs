/*
 * Describes one expense register entry as returned to clients: the request's fields plus an Id, a
 * display name beside each referenced id, status and approval text, voucher links, and
 * cancellation and reversal details.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>Represents an expense register entry returned to client consumers.</summary>
public sealed record ExpenseEntryResponse
{
    public int Id { get; init; }

    public DateOnly EntryDate { get; init; }

    public int ExpenseHeadId { get; init; }

    public string? ExpenseHeadName { get; init; }

    public int? CashBankAccountId { get; init; }

    public string? CashBankAccountName { get; init; }

    public decimal Amount { get; init; }

    public int? CashFlowCategoryId { get; init; }

    public string? CashFlowCategoryName { get; init; }

    public string? ReferenceNo { get; init; }

    public string? Remarks { get; init; }

    public string? Status { get; init; }

    public int? VoucherId { get; init; }

    public string? VoucherNo { get; init; }

    /// <summary>
    /// Defaults to "Paid", the same as on the create request.
    /// </summary>
    public string PaymentMode { get; init; } = "Paid";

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
    /// Starts as an empty array rather than null, so a response built without it still has a
    /// non-null value.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}
