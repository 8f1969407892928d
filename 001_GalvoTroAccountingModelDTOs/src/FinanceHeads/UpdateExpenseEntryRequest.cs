using System;

namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>
/// Payload for updating an expense entry. Mirrors <see cref="CreateExpenseEntryRequest"/>
/// with the addition of <see cref="IsActive"/> (soft-delete toggle) and the
/// optimistic-concurrency <see cref="RowVersion"/>.
/// </summary>
public sealed record UpdateExpenseEntryRequest
{
    public DateOnly EntryDate { get; init; }
    public int ExpenseHeadId { get; init; }
    public int? CashBankAccountId { get; init; }
    public decimal Amount { get; init; }
    public int? CashFlowCategoryId { get; init; }
    public string? ReferenceNo { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Defaults to "Paid" when the JSON omits it.
    /// </summary>
    public string PaymentMode { get; init; } = "Paid";
    public DateOnly? DueDate { get; init; }
    /// <summary>
    /// Omitting it keeps the entry active.
    /// </summary>
    public bool IsActive { get; init; } = true;
    /// <summary>
    /// Echo the stamp from the last read; null! only silences nullable warnings, so an omitted
    /// field stays null.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
