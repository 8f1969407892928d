/*
 * Shapes brands for a list, a full read, create and update. Unlike the branch and currency update
 * records, UpdateBrandRequest carries BrandCode, so the code is sent again on update.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record BrandListItem
{
    public int Id { get; init; }
    /// <summary>
    /// The null! defaults leave these null until set, though they are typed non-nullable.
    /// </summary>
    public string BrandCode { get; init; } = null!;
    public string BrandName { get; init; } = null!;
    public string? LogoUrl { get; init; }
    public bool IsActive { get; init; }
}

public sealed record BrandResponse
{
    public int Id { get; init; }
    public string BrandCode { get; init; } = null!;
    public string BrandName { get; init; } = null!;
    public string? Website { get; init; }
    public string? LogoUrl { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateBrandRequest
{
    /// <summary>
    /// Empty-string defaults, so an unset code or name is "" rather than null.
    /// </summary>
    public string BrandCode { get; init; } = "";
    public string BrandName { get; init; } = "";
    public string? Website { get; init; }
    public string? LogoUrl { get; init; }
    public string? Description { get; init; }
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateBrandRequest
{
    public string BrandCode { get; init; } = "";
    public string BrandName { get; init; } = "";
    public string? Website { get; init; }
    public string? LogoUrl { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// No default, so leaving it out of an update sends false, while create defaults to true.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
