/*
 * One row of a vendor's address list, with the address type and state by name, a default flag and
 * RowVersion, which starts as an empty array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorAddressListItem
{
    public int Id { get; init; }
    public string AddressTypeName { get; init; } = string.Empty;
    public string AddressLine1 { get; init; } = string.Empty;
    public string City { get; init; } = string.Empty;
    public string? StateName { get; init; }
    public string PinCode { get; init; } = string.Empty;
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}
