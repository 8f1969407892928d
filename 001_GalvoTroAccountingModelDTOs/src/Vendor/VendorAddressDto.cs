/*
 * Records that carry vendor address data: a response shape with type, state and country ids beside
 * their display names plus a RowVersion, a create request with defaults, and an update request
 * that sends RowVersion back.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>Vendor Address</summary>
public sealed record VendorAddressResponse
{
    public int  Id              { get; init; }
    public int  VendorId        { get; init; }
    public int  AddressTypeId   { get; init; }
    public string AddressTypeName { get; init; } = null!;
    public string AddressLine1  { get; init; } = null!;
    /// <summary>
    /// Strings initialised with null! stay null if a sender omits them, despite their non-nullable
    /// type.
    /// </summary>
    public string AddressLine2  { get; init; } = null!;
    public string City          { get; init; } = null!;
    public int?  StateId        { get; init; }
    public string? StateName    { get; init; }
    /// <summary>
    /// State and country are optional, so their names are nullable too.
    /// </summary>
    public int?  CountryId      { get; init; }
    public string? CountryName  { get; init; }
    public string PinCode       { get; init; } = null!;
    public bool IsDefault       { get; init; }
    public bool IsActive        { get; init; }
    public byte[] RowVersion    { get; init; } = null!;
}

public sealed record CreateVendorAddressRequest
{
    public int  AddressTypeId  { get; init; }
    public string AddressLine1 { get; init; } = null!;
    /// <summary>
    /// Unlike the update request, AddressLine2 here defaults to an empty string rather than null.
    /// </summary>
    public string AddressLine2 { get; init; } = string.Empty;
    public string City         { get; init; } = null!;
    public int? StateId        { get; init; }
    public int? CountryId      { get; init; }
    public string PinCode      { get; init; } = null!;
    /// <summary>
    /// Omitted flags give an active, non-default address.
    /// </summary>
    public bool IsDefault      { get; init; } = false;
    public bool IsActive       { get; init; } = true;
}

public sealed record UpdateVendorAddressRequest
{
    public int  AddressTypeId  { get; init; }
    public string AddressLine1 { get; init; } = null!;
    public string AddressLine2 { get; init; } = null!;
    public string City         { get; init; } = null!;
    public int?  StateId       { get; init; }
    public int?  CountryId     { get; init; }
    public string PinCode      { get; init; } = null!;
    /// <summary>
    /// Omitted flags here become false, so leaving out IsActive yields an inactive address.
    /// </summary>
    public bool IsDefault      { get; init; }
    public bool IsActive       { get; init; }
    public byte[] RowVersion   { get; init; } = null!;
}
