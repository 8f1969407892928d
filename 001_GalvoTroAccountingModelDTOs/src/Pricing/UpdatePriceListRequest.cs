/*
 * Immutable record carrying the edited values of an existing price list together with its row
 * version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>
/// Request DTO for updating an existing Price list.
/// </summary>
public sealed record UpdatePriceListRequest
{
    public string PriceListCode { get; init; } = null!;
    public string PriceListName { get; init; } = null!;
    public int? CurrencyId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Unlike the create request, this defaults to false when not set.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}
