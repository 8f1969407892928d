namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>
/// Response DTO for Price list record.
/// Includes RowVersion for edit functionality.
/// </summary>
public sealed record PriceListResponse
{
    public int Id { get; init; }
    public string PriceListCode { get; init; } = null!;
    public string PriceListName { get; init; } = null!;
    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Concurrency stamp for edits, sent back as UpdatePriceListRequest.RowVersion. null! only
    /// silences nullable warnings and gives no default value.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
