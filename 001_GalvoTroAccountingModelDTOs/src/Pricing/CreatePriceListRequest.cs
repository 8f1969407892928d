namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>
/// Request DTO for creating a new Price list.
/// </summary>
public sealed record CreatePriceListRequest
{
    public string PriceListCode { get; init; } = null!;
    public string PriceListName { get; init; } = null!;
    public int? CurrencyId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// New price lists start active unless the caller sends false. No RowVersion exists before
    /// creation.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
