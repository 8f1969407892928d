/*
 * Positional record whose constructor parameters become init-only properties; only the QR code
 * value may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.PaymentGateway;

public sealed record InvoicePaymentLinkResponse(
    Int32 InvoiceId,
    String InvoiceNo,
    Decimal Amount,
    String PaymentUrl,
    String? QrCodeDataUrl,
    DateTime ExpiresOn,
    Boolean EmailSent,
    Int32 TransactionId
);
