/*
 * Full unit-of-measure record returned to callers, including decimal places and a row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record UnitOfMeasureResponse
{
    public int Id { get; init; }
    public string UomCode { get; init; } = null!;
    public string UomName { get; init; } = null!;
    public string? UomCategory { get; init; }
    public int DecimalPlaces { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Same byte-array field the update request carries.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
