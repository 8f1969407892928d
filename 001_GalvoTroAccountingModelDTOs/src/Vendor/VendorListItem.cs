/*
 * Immutable summary of one vendor's identity, tax number, contact and status fields; unlike the
 * update request it carries the integer Id and no row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

public sealed record VendorListItem
{
    public int Id { get; init; }
    public string? VendorCode { get; init; }
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? VendorType { get; init; }
    public string? Gstin { get; init; }
    public string? Phone { get; init; }
    public string? Email { get; init; }
    public string? Status { get; init; }
    public bool IsActive { get; init; }
}
