/*
 * Records for product categories, which form a tree through ParentCategoryId: list row, response,
 * create and update bodies. The response here declares RowVersion nullable, unlike the
 * account-group, cost-center and profit-center responses, which default it to an empty array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record CategoryListItem
{
    public int Id { get; init; }
    /// <summary>
    /// null! leaves these non-nullable strings null until set.
    /// </summary>
    public string CategoryCode { get; init; } = null!;
    public string CategoryName { get; init; } = null!;
    public int? ParentCategoryId { get; init; }
    public string? ParentCategoryName { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
}

public sealed record CategoryResponse
{
    public int Id { get; init; }
    public string CategoryCode { get; init; } = null!;
    public string CategoryName { get; init; } = null!;
    public int? ParentCategoryId { get; init; }
    public string? ParentCategoryName { get; init; }
    public string? Description { get; init; }
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateCategoryRequest
{
    /// <summary>
    /// Strings default to empty rather than null, so a body that omits them still gives non-null
    /// values.
    /// </summary>
    public string CategoryCode { get; init; } = "";
    public string CategoryName { get; init; } = "";
    public int? ParentCategoryId { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// The explicit 0 equals the int default; only IsActive differs from its default on create.
    /// </summary>
    public int SortOrder { get; init; } = 0;
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateCategoryRequest
{
    public string CategoryCode { get; init; } = "";
    public string CategoryName { get; init; } = "";
    public int? ParentCategoryId { get; init; }
    public string? Description { get; init; }
    public int SortOrder { get; init; }
    /// <summary>
    /// No initializer here, so an update that omits IsActive sends false.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
