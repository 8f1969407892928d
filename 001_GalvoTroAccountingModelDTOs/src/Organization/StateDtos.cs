/*
 * Defines three immutable state records: a response with the state's fields, its country and a row
 * version; a create request; and an update request that has no code or country. Private copy
 * constructors serve `with` expressions. The requests use required members to force key fields at
 * construction.
 */
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;

namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Returned after read and mutation operations.</summary>
public sealed record StateResponse
{
    private StateResponse(StateResponse original)
    {
        Id = original.Id;
        StateCode = original.StateCode;
        StateName = original.StateName;
        GstStateCode = original.GstStateCode;
        CountryId = original.CountryId;
        CountryName = original.CountryName;
        IsUnionTerritory = original.IsUnionTerritory;
        IsActive = original.IsActive;
        // RowVersion is copied by reference, so the clone and the original share one array.
        RowVersion = original.RowVersion;
    }

    public StateResponse()
    {
        StateCode = string.Empty;
        StateName = string.Empty;
        // GstStateCode stays null here because it is nullable, and CountryName starts null from
        // its initializer.
        RowVersion = [];
    }


    public int Id { get; init; }

    public string StateCode { get; init; }

    public string StateName { get; init; }

    public string? GstStateCode { get; init; }

    public int CountryId { get; init; }

    /// <summary>
    /// The constructor does not set this, so it remains null until an initializer supplies it.
    /// </summary>
    public string CountryName { get; init; } = null!;

    public bool IsUnionTerritory { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; }
}

/// <summary>Sent when creating a new state.</summary>
public sealed record CreateStateRequest
{
    /// <summary>
    /// Marked SetsRequiredMembers so with-cloning compiles even though StateCode, StateName and
    /// CountryId are required.
    /// </summary>
    [SetsRequiredMembers]
    private CreateStateRequest(CreateStateRequest original)
    {
        StateCode = original.StateCode;
        StateName = original.StateName;
        GstStateCode = original.GstStateCode;
        CountryId = original.CountryId;
        IsUnionTerritory = original.IsUnionTerritory;
    }

    public CreateStateRequest() { }


    public required string StateCode { get; init; }

    public required string StateName { get; init; }

    public string? GstStateCode { get; init; }

    public required int CountryId { get; init; }

    /// <summary>
    /// Not required, so a request that omits it creates a state with IsUnionTerritory false.
    /// </summary>
    public bool IsUnionTerritory { get; init; }
}

/// <summary>Sent when updating an existing state.</summary>
public sealed record UpdateStateRequest
{
    /// <summary>
    /// The attribute lets with expressions clone this record without restating StateName and
    /// RowVersion.
    /// </summary>
    [SetsRequiredMembers]
    private UpdateStateRequest(UpdateStateRequest original)
    {
        IsActive = original.IsActive;
        StateName = original.StateName;
        GstStateCode = original.GstStateCode;
        IsUnionTerritory = original.IsUnionTerritory;
        RowVersion = original.RowVersion;
    }

    public UpdateStateRequest() { }


    /// <summary>
    /// Nullable, so an update can leave IsActive unset, whereas an omitted IsUnionTerritory reads
    /// as false.
    /// </summary>
    public bool? IsActive { get; init; }

    public required string StateName { get; init; }

    public string? GstStateCode { get; init; }

    public bool IsUnionTerritory { get; init; }

    /// <summary>
    /// Required, so any object initializer that omits RowVersion fails to compile.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
