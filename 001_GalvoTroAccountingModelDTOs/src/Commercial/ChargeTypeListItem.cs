/*
 * A charge type's list row, where code, name, category and DefaultRate are all nullable while the
 * three flags always hold a value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record ChargeTypeListItem
{
    public int Id { get; init; }
    public string? ChargeCode { get; init; }
    public string? ChargeName { get; init; }
    public string? ChargeCategory { get; init; }
    public decimal? DefaultRate { get; init; }
    public bool IsPercentage { get; init; }
    public bool IsTaxable { get; init; }
    public bool IsActive { get; init; }
}
