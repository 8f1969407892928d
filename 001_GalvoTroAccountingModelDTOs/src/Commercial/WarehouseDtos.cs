/*
 * Records for warehouses: a list row with city and default flag, a full response that adds branch,
 * address, state and contact, and create and update bodies. The bodies take BranchId and StateId,
 * while the response also carries their names.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record WarehouseListItem
{
    public int Id { get; init; }
    public string WarehouseCode { get; init; } = null!;
    public string WarehouseName { get; init; } = null!;
    public string? City { get; init; }
    /// <summary>
    /// IsDefault appears in the list row so a client can tell the default warehouse apart without
    /// loading each response.
    /// </summary>
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
}

public sealed record WarehouseResponse
{
    public int Id { get; init; }
    public string WarehouseCode { get; init; } = null!;
    public string WarehouseName { get; init; } = null!;
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public string? AddressLine1 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? StateName { get; init; }
    public string? PinCode { get; init; }
    public string? ContactPerson { get; init; }
    public string? Phone { get; init; }
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Nullable here, unlike the response records that default RowVersion to an empty array.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateWarehouseRequest
{
    /// <summary>
    /// Empty-string defaults keep the code and name non-null even when a body leaves them out.
    /// </summary>
    public string WarehouseCode { get; init; } = "";
    public string WarehouseName { get; init; } = "";
    public int? BranchId { get; init; }
    public string? AddressLine1 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? PinCode { get; init; }
    public string? ContactPerson { get; init; }
    public string? Phone { get; init; }
    /// <summary>
    /// A new warehouse is active but not the default unless the body says otherwise.
    /// </summary>
    public bool IsDefault { get; init; } = false;
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateWarehouseRequest
{
    public string WarehouseCode { get; init; } = "";
    public string WarehouseName { get; init; } = "";
    public int? BranchId { get; init; }
    public string? AddressLine1 { get; init; }
    public string? City { get; init; }
    public int? StateId { get; init; }
    public string? PinCode { get; init; }
    public string? ContactPerson { get; init; }
    public string? Phone { get; init; }
    /// <summary>
    /// Neither flag has an initializer on update, so a body that omits them sends false for both.
    /// </summary>
    public bool IsDefault { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The version from WarehouseResponse, returned with the update; nullable, so it may be
    /// omitted.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
