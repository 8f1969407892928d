namespace GalvoTro.Accounting.Model.DTOs.Upi;

/// <summary>Phone-side: create a raised collection for a personal UPI bank (by display name).</summary>
public sealed record CreateUpiCollectionRequest
{
    public decimal Amount { get; init; }
    /// <summary>Donation mode: an explicitly chosen bank account (non-UPI donation
    /// accounts route by account number). Null = default bank resolution.</summary>
    public int? UpiAccountId { get; init; }
    /// <summary>Counter | SalesInvoice | CustomerOutstanding | Donation.</summary>
    public string Purpose { get; init; } = "Counter";
    public int? CustomerId { get; init; }
    public int? SalesInvoiceId { get; init; }
    public string? Note { get; init; }
}

/// <summary>Payer details that arrive AFTER the asker, from a confirmation SMS.</summary>
public sealed record UpdateUpiCollectionRequest
{
    /// <summary>
    /// Every field is nullable, so an SMS that lacks a detail can leave it null.
    /// </summary>
    public string? Utr { get; init; }
    public string? PayerName { get; init; }
    public string? PayerUpiId { get; init; }
    public int? CustomerId { get; init; }
}

/// <summary>Human rejection of a suspended collection, with required reason.</summary>
public sealed record RejectUpiCollectionRequest
{
    /// <summary>
    /// Defaults to empty, so any required-reason check has to happen outside this record.
    /// </summary>
    public string Reason { get; init; } = "";
}
