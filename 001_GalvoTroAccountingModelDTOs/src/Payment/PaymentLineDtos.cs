/*
 * Records for payment lines: a response row tied to its payment and optional ledger account, and a
 * create request without ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record PaymentLineResponse
{
    public int Id { get; init; }
    public int PaymentId { get; init; }
    public int? LedgerAccountId { get; init; }
    public string? LedgerAccountName { get; init; }
    public decimal Amount { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record CreatePaymentLineRequest
{
    public int? LedgerAccountId { get; init; }
    public decimal Amount { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Defaults to true, so a line created without setting IsActive starts active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
