/*
 * Read model of a tax code with its tax type's id and name, an optional effective date range, the
 * reverse charge flag and RowVersion, which defaults to an empty array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record TaxCodeResponse
{
    public int Id { get; init; }
    public int TaxTypeId { get; init; }
    public string TaxTypeName { get; init; } = string.Empty;
    public string TaxCode { get; init; } = string.Empty;
    public string TaxName { get; init; } = string.Empty;
    public string? Description { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsReverseCharge { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}
