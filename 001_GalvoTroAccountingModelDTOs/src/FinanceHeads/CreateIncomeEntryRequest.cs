/*
 * Immutable request with the fields for recording one income entry under an income head, with
 * optional account, category, reference and due date.
 */
namespace GalvoTro.Accounting.Model.DTOs.FinanceHeads;

public sealed record CreateIncomeEntryRequest
{
    public DateOnly EntryDate { get; init; }

    public int IncomeHeadId { get; init; }

    public int? CashBankAccountId { get; init; }

    public decimal Amount { get; init; }

    public int? CashFlowCategoryId { get; init; }

    public string? ReferenceNo { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Falls back to "Received" whenever the caller leaves it unset.
    /// </summary>
    public string ReceiptMode { get; init; } = "Received";

    public DateOnly? DueDate { get; init; }

    public bool IsActive { get; init; } = true;
}
