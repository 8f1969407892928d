/*
 * Immutable record holding one cheque register row: payment document, party, cheque details,
 * amount, bank account, and the clearing or bounce outcome.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record ChequeRegisterItem
{
    public int Id { get; init; }

    /// <summary>
    /// The null! default only silences nullable warnings; the value stays null unless an
    /// initializer sets it.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public string PaymentDirection { get; init; } = null!;

    public string PartyType { get; init; } = null!;

    public string PartyName { get; init; } = null!;

    public string ChequeNo { get; init; } = null!;

    public DateOnly? ChequeDate { get; init; }

    public decimal Amount { get; init; }

    public string? BankAccountName { get; init; }

    public string ChequeStatus { get; init; } = null!;

    public DateOnly? ChequeClearedOn { get; init; }

    public string? ChequeBounceReason { get; init; }
}
