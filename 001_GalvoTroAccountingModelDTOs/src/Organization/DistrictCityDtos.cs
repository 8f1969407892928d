/*
 * Defines two immutable district/city records: a response holding a city, its state and a row
 * version, and a create request. Each record has a private copy constructor, which C# calls when a
 * `with` expression clones it, so every property carries over to the copy. The create request's
 * three fields are required.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Returned after read and mutation operations.</summary>
public sealed record DistrictCityResponse
{
    private DistrictCityResponse(DistrictCityResponse original)
    {
        Id = original.Id;
        CityCode = original.CityCode;
        CityName = original.CityName;
        StateId = original.StateId;
        StateName = original.StateName;
        IsActive = original.IsActive;
        // The copy reuses the same RowVersion array reference, so a with-copy and its source share
        // one byte array.
        RowVersion = original.RowVersion;
    }

    public DistrictCityResponse()
    {
        CityCode = string.Empty;
        CityName = string.Empty;
        // The empty strings and empty array keep these non-nullable members non-null when a caller
        // sets nothing.
        RowVersion = [];
    }


    public int Id { get; init; }

    public string CityCode { get; init; }

    public string CityName { get; init; }

    public int StateId { get; init; }

    /// <summary>
    /// Unlike CityName, this is not set by the constructor, so it stays null until an initializer
    /// assigns it.
    /// </summary>
    public string StateName { get; init; } = null!;

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; }
}

/// <summary>Sent when creating a new district or city.</summary>
public sealed record CreateDistrictCityRequest
{
    /// <summary>
    /// SetsRequiredMembers tells the compiler this constructor fills the required members, so a
    /// with expression can clone the record without an initializer.
    /// </summary>
    [SetsRequiredMembers]
    private CreateDistrictCityRequest(CreateDistrictCityRequest original)
    {
        CityCode = original.CityCode;
        CityName = original.CityName;
        StateId = original.StateId;
    }

    /// <summary>
    /// Callers must set CityCode, CityName and StateId in an object initializer, or the code does
    /// not compile.
    /// </summary>
    public CreateDistrictCityRequest() { }


    public required string CityCode { get; init; }

    public required string CityName { get; init; }

    public required int StateId { get; init; }
}
