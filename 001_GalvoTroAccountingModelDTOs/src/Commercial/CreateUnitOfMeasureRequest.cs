/*
 * Input record for creating a unit of measure; the category may be null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record CreateUnitOfMeasureRequest
{
    public string UomCode { get; init; } = null!;
    public string UomName { get; init; } = null!;
    public string? UomCategory { get; init; }
    public int DecimalPlaces { get; init; }
    /// <summary>
    /// Active unless set false.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
