/*
 * Carries the input for creating a company as an immutable record in which only the code and name
 * must be given and every other field may stay null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// As a record, two requests whose property values all match compare equal.
/// </summary>
public sealed record CreateCompanyRequest
{
    /// <summary>
    /// `required` makes any object initializer that omits CompanyCode or CompanyName fail to
    /// compile, though an empty string still passes.
    /// </summary>
    public required string CompanyCode { get; init; }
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
    /// The ids are nullable, so an omitted id stays null rather than becoming zero.
    /// </summary>
    public int? StateId { get; init; }
    public int? CountryId { get; init; }
    public string? PinCode { get; init; }
    public int? CurrencyId { get; init; }
    public string? LogoUrl { get; init; }
    public string? Remarks { get; init; }

    public string? EntityType { get; init; }

    public string? IndustryCode { get; init; }

    public string? MsmeCategory { get; init; }
    public string? UdyamNumber { get; init; }

    public string? Domain { get; init; }
}
