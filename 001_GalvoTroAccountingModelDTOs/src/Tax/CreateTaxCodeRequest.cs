/*
 * Carries the values for creating a tax code; the compiler forces every object initializer to set
 * the three required members.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>Payload for creating a tax code.</summary>
public sealed record CreateTaxCodeRequest
{
    public required int TaxTypeId { get; init; }
    public required string TaxCode { get; init; }
    public required string TaxName { get; init; }
    public string? Description { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    /// <summary>
    /// Defaults to false when omitted, just as the dates stay null.
    /// </summary>
    public bool IsReverseCharge { get; init; }
}
