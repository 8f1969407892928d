/*
 * Slim unit-of-measure row for lists, without the decimal places and row version of the full
 * response.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record UnitOfMeasureListItem
{
    public int Id { get; init; }
    public string UomCode { get; init; } = null!;
    public string UomName { get; init; } = null!;
    public string? UomCategory { get; init; }
    public bool IsActive { get; init; }
}
