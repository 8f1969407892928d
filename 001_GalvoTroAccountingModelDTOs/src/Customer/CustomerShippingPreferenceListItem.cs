/*
 * Compact list row for shipping preferences, showing an address line rather than the address Id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerShippingPreferenceListItem
{
    public int Id { get; init; }

    public string? PreferredCarrier { get; init; }

    public string? DefaultShippingAddressLine1 { get; init; }

    public bool IsActive { get; init; }
}
