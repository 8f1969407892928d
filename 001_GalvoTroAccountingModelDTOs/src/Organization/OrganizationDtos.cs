
/*
 * Declares immutable, init-only records that carry company data: an update request, a row for
 * company lists and the status of one setup step. The records share no state and need no call
 * order. Any object initializer must set the members marked required, or it does not compile.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// Only CompanyName and RowVersion must be supplied, and every other field is nullable and may be
/// left null.
/// </summary>
public sealed record UpdateCompanyRequest
{
    public required string CompanyName { get; init; }
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? Gstin { get; init; }
    public string? Pan { get; init; }
    public string? Tan { get; init; }
    public string? Cin { get; init; }
    public string? RegistrationNo { get; init; }
    public string? Email { get; init; }
    public string? Phone { get; init; }
    public string? Website { get; init; }
    public string? AddressLine1 { get; init; }
    public string? AddressLine2 { get; init; }
    public string? City { get; init; }
    /// <summary>
    /// State, country and currency are given as integer ids, not names.
    /// </summary>
    public int? StateId { get; init; }
    public int? CountryId { get; init; }
    public string? PinCode { get; init; }
    public int? CurrencyId { get; init; }
    public string? LogoUrl { get; init; }
    public string? Remarks { get; init; }

    /// <summary>
    /// Row version for concurrency check.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}

public sealed record CompanyListItem
{
    public int    Id              { get; init; }
    /// <summary>
    /// Code and name default to an empty string, so a list row never holds null for either.
    /// </summary>
    public string CompanyCode     { get; init; } = string.Empty;
    public string CompanyName     { get; init; } = string.Empty;
    public string? Gstin          { get; init; }
    public string? City           { get; init; }
    public bool   IsActive        { get; init; }
    public bool   IsProvisioned   { get; init; }
}

public sealed record CompanySetupStepResponse
{
    public required string StepKey        { get; init; }
    public required string StepName       { get; init; }
    public bool            IsRequired     { get; init; }
    public bool            IsCompleted    { get; init; }
    /// <summary>
    /// GeneratedCount stays zero when it is not set.
    /// </summary>
    public int             GeneratedCount { get; init; }
    public string?         Notes          { get; init; }
}
