/*
 * Flattened tax code for list views, naming its tax type rather than giving an id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>Compact tax code for list/summary views.</summary>
public sealed record TaxCodeListItem
{
    public int Id { get; init; }
    /// <summary>
    /// Strings default to empty, so an unset value is never null.
    /// </summary>
    public string TaxCode { get; init; } = string.Empty;
    public string TaxName { get; init; } = string.Empty;
    public string TaxTypeName { get; init; } = string.Empty;
    public bool IsReverseCharge { get; init; }
    public bool IsActive { get; init; }
}
