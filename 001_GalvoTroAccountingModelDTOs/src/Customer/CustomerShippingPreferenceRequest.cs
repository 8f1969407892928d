/*
 * Create and update inputs for a customer shipping preference; only the update form carries
 * RowVersion.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CreateCustomerShippingPreferenceRequest
{
    public string? PreferredCarrier { get; init; }

    public string? DeliveryInstructions { get; init; }

    public int? DefaultShippingAddressId { get; init; }

    /// <summary>
    /// Defaults to true if omitted on create.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCustomerShippingPreferenceRequest
{
    public string? PreferredCarrier { get; init; }

    public string? DeliveryInstructions { get; init; }

    public int? DefaultShippingAddressId { get; init; }

    /// <summary>
    /// No initializer here, so an omitted value stays false.
    /// </summary>
    public bool IsActive { get; init; }

    public byte[]? RowVersion { get; init; }
}
