/*
 * Full output for one customer shipping preference, giving both the optional address Id and that
 * address's first line.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerShippingPreferenceResponse
{
    public int Id { get; init; }

    public int CustomerId { get; init; }

    public string? PreferredCarrier { get; init; }

    public string? DeliveryInstructions { get; init; }

    public int? DefaultShippingAddressId { get; init; }

    public string? DefaultShippingAddressLine1 { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Same type as the RowVersion field on the update request.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
