/*
 * Reads a country with its codes, active flag and RowVersion, and creates one from a name and
 * optional codes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CountryResponse
{
    public int Id { get; init; }
    public string CountryName { get; init; } = string.Empty;
    public string? IsoCode2 { get; init; }
    public string? IsoCode3 { get; init; }
    public string? PhoneCode { get; init; }
    public string? CurrencyCode { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateCountryRequest
{
    /// <summary>
    /// Marked required, so an object initializer that omits CountryName does not compile, unlike
    /// the null! pattern of the other create records.
    /// </summary>
    public required string CountryName { get; init; }
    public string? IsoCode2 { get; init; }
    public string? IsoCode3 { get; init; }
    public string? PhoneCode { get; init; }
    public string? CurrencyCode { get; init; }
}
