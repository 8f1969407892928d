/*
 * Immutable records describing payment gateway providers and the fields they collect, with no
 * behaviour beyond value equality. GatewayProviderAdminRow and GatewayFieldAdminRow are read
 * shapes carrying an Id, while SaveGatewayProviderRequest repeats the provider's editable
 * properties without Id, ProviderCode, Installed or Companies. GatewayCatalogField is a positional
 * record, so all five values must be supplied when it is constructed.
 */
namespace GalvoTro.Accounting.Model.DTOs.Integrations;

/// <summary>
/// A field that may be collected for a payment provider.
/// Operators reference the field by Key; the UI looks up Label / Help /
/// IsSecret / IsRequired.
/// </summary>
public sealed record GatewayCatalogField(
    string Key,
    string Label,
    string? Help,
    bool   IsSecret,
    bool   IsRequired);

/// <summary>
/// Read DTO for the platform-level provider catalog row.
/// </summary>
public sealed record GatewayProviderAdminRow
{
    /// <summary>
    /// Being a record, two rows with equal values in every property compare equal, so the Id alone
    /// does not decide equality.
    /// </summary>
    public int     Id                     { get; init; }
    public string  ProviderCode           { get; init; } = "";
    public string  DisplayName            { get; init; } = "";
    public string? Description            { get; init; }
    public string? LogoUrl                { get; init; }
    public string? HelpUrl                { get; init; }
    public string? UatBaseUrl             { get; init; }
    public string? ProductionBaseUrl      { get; init; }
    public string  SessionPath            { get; init; } = "";
    public string  StatusPathTemplate     { get; init; } = "";
    public string  RefundPathTemplate     { get; init; } = "";
    public string? UatPaymentPageClientId { get; init; }
    public bool    IsActive               { get; init; }
    public bool    Installed              { get; init; }
    public int     Companies              { get; init; }
}

/// <summary>Body for saving a provider's fields.</summary>
public sealed record SaveGatewayProviderRequest
{
    /// <summary>
    /// The request carries no Id or ProviderCode, so it cannot by itself say which provider it
    /// updates.
    /// </summary>
    public string  DisplayName            { get; init; } = "";
    public string? Description            { get; init; }
    public string? LogoUrl                { get; init; }
    public string? HelpUrl                { get; init; }
    public string? UatBaseUrl             { get; init; }
    public string? ProductionBaseUrl      { get; init; }
    public string  SessionPath            { get; init; } = "";
    public string  StatusPathTemplate     { get; init; } = "";
    public string  RefundPathTemplate     { get; init; } = "";
    public string? UatPaymentPageClientId { get; init; }
    /// <summary>
    /// Defaults to true, so a request built without setting IsActive marks the provider active
    /// rather than inactive.
    /// </summary>
    public bool    IsActive               { get; init; } = true;
}

public sealed record GatewayFieldAdminRow
{
    /// <summary>
    /// HelpText may be null.
    /// </summary>
    public int     Id         { get; init; }
    public int     ProviderId { get; init; }
    public string  FieldKey   { get; init; } = "";
    public string  Label      { get; init; } = "";
    public string? HelpText   { get; init; }
    public bool    IsSecret   { get; init; }
    public bool    IsRequired { get; init; }
    public int     SortOrder  { get; init; }
}
