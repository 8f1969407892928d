/*
 * Immutable request for creating an invoice payment link with optional amount.
 */
namespace GalvoTro.Accounting.Model.DTOs.PaymentGateway;

public sealed record CreateInvoicePaymentLinkRequest
{
    public int InvoiceId { get; init; }

    public Decimal? Amount { get; init; }

    public Int32 ExpiryMinutes { get; init; } = 60;
}
