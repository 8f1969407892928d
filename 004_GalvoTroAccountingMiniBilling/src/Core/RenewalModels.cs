namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>A purchasable extension price tier.</summary>
public sealed record RenewalPrice(long PriceId, int TermValue, string TermUnit, decimal Amount, decimal TaxPercent, decimal Total);

/// <summary>The agency's open renewal/extension order, if any.</summary>
public sealed record RenewalOrder(long OrderId, string OrderNo, string Status, decimal Payable, DateTime? ExpiresUtc);

/// <summary>The UPI / bank account to pay the renewal into.</summary>
public sealed record RenewalPayTo(string PayeeName, string UpiId, string BankName, string AccountNumber, string Ifsc, string Note);

/// <summary>Everything the app needs to render the renewal/extension modal.</summary>
/// <param name="Plan">"Initial" or "Lifetime".</param>
/// <param name="CurrentEndUtc">When the current subscription ends, or null if never activated.</param>
/// <param name="Prices">Available tier buttons. Empty means no tiers fetched.</param>
/// <param name="Open">The in-flight renewal/extension order, or null if there isn't one.</param>
/// <param name="PayTo">Where to send the money. Null only if the server returned nothing.</param>
public sealed record RenewalInfo(
    string? Plan,
    DateTime? CurrentEndUtc,
    IReadOnlyList<RenewalPrice> Prices,
    RenewalOrder? Open,
    RenewalPayTo? PayTo,
    bool Renewed);
