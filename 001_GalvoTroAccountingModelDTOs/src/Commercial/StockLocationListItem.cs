namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// List item for a storage location.
/// </summary>
public sealed record StockLocationListItem
{
    public int Id { get; init; }
    /// <summary>
    /// LocationCode and LocationName start null; the initializer only silences nullable warnings.
    /// </summary>
    public string LocationCode { get; init; } = null!;
    public string LocationName { get; init; } = null!;
    public bool IsActive { get; init; }
}
