/*
 * Data-transfer records for a payment gateway: one holds a provider's settings, credentials, path
 * templates and ledger links to be saved, one asks to start a payment for an order, and one
 * returns the resulting transaction, gateway order id, payment URL and status.
 */
namespace GalvoTro.Accounting.Model.DTOs.PaymentGateway;

public sealed record SavePaymentGatewayConfigurationRequest
{
    /// <summary>
    /// A caller that leaves the provider, name or environment unset gets these defaults, and both
    /// flags at the end also start as true.
    /// </summary>
    public string ProviderCode { get; set; } = "HDFC_SMARTGATEWAY";
    public string DisplayName { get; set; } = "HDFC SmartGateway";
    public string Environment { get; set; } = "UAT";

    public string BaseUrl { get; set; } = "";

    public string MerchantId { get; set; } = "";
    public string? ApiKey { get; set; }
    public string? WebhookSecret { get; set; }
    public string? WebhookUsername { get; set; }
    public string? WebhookPassword { get; set; }

    public string? SessionPath { get; set; }
    public string? StatusPathTemplate { get; set; }
    public string? RefundPathTemplate { get; set; }

    public int? ClearingLedgerAccountId { get; set; }
    public int? CustomerLedgerAccountId { get; set; }
    public int? BankAccountId { get; set; }

    public bool IsDefault { get; set; } = true;
    public bool IsEnabled { get; set; } = true;
}

/// <summary>
/// Unlike the settable configuration record, every property here is init-only, so it is fixed once
/// the object is built.
/// </summary>
public sealed record InitiateGatewayPaymentRequest
{
    public string InternalOrderId { get; init; } = "";
    public decimal Amount { get; init; }
    public string Currency { get; init; } = "INR";
    public string? CustomerEmail { get; init; }
    public string? CustomerPhone { get; init; }
    public string ReturnUrl { get; init; } = "";
    public string WebhookUrl { get; init; } = "";

    public int? ConfigurationId { get; init; }
}

/// <summary>
/// Positional record where AccountingPaymentId may be left out and then stays null.
/// </summary>
public sealed record GatewayPaymentResponse(
    int TransactionId,
    string GatewayOrderId,
    string PaymentUrl,
    string Status,
    int? AccountingPaymentId = null);
