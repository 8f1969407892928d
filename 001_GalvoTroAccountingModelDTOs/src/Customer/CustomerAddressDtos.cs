/*
 * Records for a customer's addresses: a list row, a full response with address type, state and
 * country given by name as well as id, and create and update bodies that take only the ids.
 * CustomerId appears only in the response, never in either request body.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerAddressListItem
{
    public int Id { get; init; }
    public string AddressTypeName { get; init; } = string.Empty;
    public string AddressLine1 { get; init; } = string.Empty;
    public string City { get; init; } = string.Empty;
    public string? StateName { get; init; }
    public string PinCode { get; init; } = string.Empty;
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The list row carries RowVersion as well, defaulting to an empty array.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CustomerAddressResponse
{
    public int Id { get; init; }
    public int CustomerId { get; init; }
    public int AddressTypeId { get; init; }
    public string AddressTypeName { get; init; } = null!;
    public string AddressLine1 { get; init; } = null!;
    /// <summary>
    /// AddressLine2 is non-nullable in the response and the update body; only the create body gives
    /// it a default of empty.
    /// </summary>
    public string AddressLine2 { get; init; } = null!;
    public string City { get; init; } = null!;
    public int? StateId { get; init; }
    public string? StateName { get; init; }
    public int? CountryId { get; init; }
    public string? CountryName { get; init; }
    public string PinCode { get; init; } = null!;
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Initialized with null! rather than an empty array, so it stays null until a value is
    /// assigned.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateCustomerAddressRequest
{
    public int AddressTypeId { get; init; }
    public string AddressLine1 { get; init; } = null!;
    public string AddressLine2 { get; init; } = string.Empty;
    public string City { get; init; } = null!;
    public int? StateId { get; init; }
    public int? CountryId { get; init; }
    public string PinCode { get; init; } = null!;
    /// <summary>
    /// A new address is active and not the default unless the body says otherwise.
    /// </summary>
    public bool IsDefault { get; init; } = false;
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCustomerAddressRequest
{
    public int AddressTypeId { get; init; }
    public string AddressLine1 { get; init; } = null!;
    public string AddressLine2 { get; init; } = null!;
    public string City { get; init; } = null!;
    public int? StateId { get; init; }
    public int? CountryId { get; init; }
    public string PinCode { get; init; } = null!;
    /// <summary>
    /// No initializers on update, so a body that omits IsDefault or IsActive sends false for it.
    /// </summary>
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Non-nullable with null!, unlike the nullable RowVersion in most update bodies in this
    /// namespace set.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
