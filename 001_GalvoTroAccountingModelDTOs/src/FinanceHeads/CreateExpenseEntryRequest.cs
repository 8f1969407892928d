/*
 * Carries the input for creating one expense register entry as an immutable record filled through
 * object initializers; it only holds data and does no validation itself.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

/// <summary>Represents a request to create a new expense register entry.</summary>
public sealed record CreateExpenseEntryRequest
{
    public DateOnly EntryDate { get; init; }

    public int ExpenseHeadId { get; init; }

    public int? CashBankAccountId { get; init; }

    public decimal Amount { get; init; }

    public int? CashFlowCategoryId { get; init; }

    public string? ReferenceNo { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Left unset by a caller, this stays "Paid".
    /// </summary>
    public string PaymentMode { get; init; } = "Paid";

    public DateOnly? DueDate { get; init; }

    public bool IsActive { get; init; } = true;
}
