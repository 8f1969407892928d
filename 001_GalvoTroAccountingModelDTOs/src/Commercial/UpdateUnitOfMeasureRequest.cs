/*
 * Input record for replacing a unit of measure's fields; unlike creation, IsActive has no true
 * default.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record UpdateUnitOfMeasureRequest
{
    public string UomCode { get; init; } = null!;
    public string UomName { get; init; } = null!;
    public string? UomCategory { get; init; }
    public int DecimalPlaces { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Same byte-array version field as in the response.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
