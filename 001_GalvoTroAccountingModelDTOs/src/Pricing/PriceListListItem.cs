namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>A single row in the price list list screen.</summary>
public sealed record PriceListListItem
{
    public int Id { get; init; }
    public string PriceListCode { get; init; }
    public string PriceListName { get; init; }
    public string? CurrencyName { get; init; }
    /// <summary>
    /// Null leaves that end of the effective range unset; dates carry no time.
    /// </summary>
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
}
