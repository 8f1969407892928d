/*
 * Carries the statement-side date, amount, optional reference number and remarks for reconciling a
 * bank transaction.
 */
namespace GalvoTro.Accounting.Model.DTOs.Banking;

public sealed record ReconcileBankTransactionRequest
{
    public DateOnly StatementDate { get; init; }
    public string? StatementRefNo { get; init; }
    public decimal StatementAmount { get; init; }
    public string? Remarks { get; init; }
}
