/*
 * Immutable record describing one company's payment gateway setup, with each value set only
 * through init accessors. Its non-nullable string fields default to empty strings rather than
 * null. The API key and webhook secret appear only as presence flags and an optional hint, while
 * the linked ledger and bank account ids are nullable.
 */
namespace GalvoTro.Accounting.Model.DTOs.PaymentGateway;

public sealed record PaymentGatewayConfigurationResponse
{
    public int Id { get; init; }

    public int CompanyId { get; init; }

    public string ProviderCode { get; init; } = "";

    public string DisplayName { get; init; } = "";

    public string Environment { get; init; } = "";

    public string BaseUrl { get; init; } = "";

    public string MerchantId { get; init; } = "";

    public bool HasApiKey { get; init; }

    public bool HasWebhookSecret { get; init; }

    public bool HasWebhookCredentials { get; init; }

    public string? ApiKeyHint { get; init; }

    public string? WebhookUsername { get; init; }

    public int? ClearingLedgerAccountId { get; init; }

    public int? CustomerLedgerAccountId { get; init; }

    public int? BankAccountId { get; init; }

    public bool IsDefault { get; init; }

    public bool IsEnabled { get; init; }
}
