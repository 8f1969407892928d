/*
 * Carries the fields for updating a country as an immutable record. CountryName and RowVersion
 * must be set at construction, while IsActive and the ISO, phone and currency codes are nullable
 * and may be left unset.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Sent when updating an existing country.</summary>
public sealed record UpdateCountryRequest
{
    [SetsRequiredMembers]
    private UpdateCountryRequest(UpdateCountryRequest original)
    {
        IsActive = original.IsActive;
        CountryName = original.CountryName;
        IsoCode2 = original.IsoCode2;
        IsoCode3 = original.IsoCode3;
        PhoneCode = original.PhoneCode;
        CurrencyCode = original.CurrencyCode;
        // The clone shares the original's RowVersion array rather than copying its bytes.
        RowVersion = original.RowVersion;
    }

    public UpdateCountryRequest() { }


    /// <summary>
    /// Nullable, so an update request can carry no IsActive value at all.
    /// </summary>
    public bool? IsActive { get; init; }

    public required string CountryName { get; init; }

    public string? IsoCode2 { get; init; }

    public string? IsoCode3 { get; init; }

    public string? PhoneCode { get; init; }

    public string? CurrencyCode { get; init; }

    public required byte[] RowVersion { get; init; }
}
