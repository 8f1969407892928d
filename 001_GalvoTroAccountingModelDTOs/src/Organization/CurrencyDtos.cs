/*
 * Shapes currencies for read, create and update. The code is set on create and is absent from
 * update.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record CurrencyResponse
{
    public int Id { get; init; }
    public string CurrencyCode { get; init; } = string.Empty;
    public string CurrencyName { get; init; } = string.Empty;
    public string? Symbol { get; init; }
    public int DecimalPlaces { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateCurrencyRequest
{
    public string CurrencyCode { get; init; } = null!;
    public string CurrencyName { get; init; } = null!;
    public string? Symbol { get; init; }
    /// <summary>
    /// Defaults to two decimal places when left out of a create request.
    /// </summary>
    public int DecimalPlaces { get; init; } = 2;
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCurrencyRequest
{
    public string CurrencyName { get; init; } = null!;
    public string? Symbol { get; init; }
    /// <summary>
    /// No default on update, so leaving it out sends 0.
    /// </summary>
    public int DecimalPlaces { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The null! default leaves the array null unless the caller sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
