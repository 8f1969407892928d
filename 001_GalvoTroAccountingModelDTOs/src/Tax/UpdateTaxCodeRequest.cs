/*
 * Carries a tax code's editable fields; code and type have no members here, and the row version
 * must be supplied.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>Payload for updating a tax code.</summary>
public sealed record UpdateTaxCodeRequest
{
    public required string TaxName { get; init; }
    public string? Description { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsReverseCharge { get; init; }
    public required byte[] RowVersion { get; init; }
}
