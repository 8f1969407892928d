/*
 * Immutable record for one payment list row: direction, party type, total and allocated amounts,
 * document and posting status, and an active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record PaymentListItem
{
    public int Id { get; init; }

    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public string PaymentDirection { get; init; } = null!;

    public string PartyType { get; init; } = null!;

    /// <summary>
    /// Both names are nullable, and the record itself does not tie either one to PartyType.
    /// </summary>
    public string? CustomerName { get; init; }

    public string? VendorName { get; init; }

    public decimal Amount { get; init; }

    public decimal AllocatedAmount { get; init; }

    public string DocumentStatus { get; init; } = null!;

    public string PostingStatus { get; init; } = null!;

    public bool IsActive { get; init; }
}
