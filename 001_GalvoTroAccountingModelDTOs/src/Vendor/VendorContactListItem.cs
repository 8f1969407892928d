/*
 * One row of a vendor contact list, which gives the contact type's name rather than its id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorContactListItem
{
    public int Id { get; init; }
    public string ContactTypeName { get; init; } = string.Empty;
    public string ContactName { get; init; } = string.Empty;
    public string? Designation { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public bool IsPrimary { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Defaults to an empty array, so it is never null when unset.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}
