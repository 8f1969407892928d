/*
 * One tax rate as read back, tied to its tax code by id and name, with creation audit fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>Single tax rate as returned by the API.</summary>
public sealed record TaxRateResponse
{
    public int Id { get; init; }
    public int TaxCodeId { get; init; }
    public string TaxCodeName { get; init; } = string.Empty;
    public decimal RatePercentage { get; init; }
    public DateOnly EffectiveFrom { get; init; }
    /// <summary>
    /// Only the start date is mandatory; the end date and both amount bounds may be null.
    /// </summary>
    public DateOnly? EffectiveTo { get; init; }
    public decimal? MinTaxableAmount { get; init; }
    public decimal? MaxTaxableAmount { get; init; }
    public bool IsActive { get; init; }
    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to an empty array rather than null.
    /// </summary>
    public byte[] RowVersion { get; init; } = Array.Empty<byte>();
}
