namespace GalvoTro.Accounting.Mobile.BusinessApp.Models;

/// <summary>
/// One page of a list as the list screens read it, built from a <see cref="PagedResult{T}"/>
/// (see <see cref="Services.J.Page{T}"/>) or straight from a list.
/// </summary>
public sealed class PageData<T>
{
    public PageData() { }

    /// <summary>A single page holding these items; a message marks it failed.</summary>
    public PageData(List<T> items, string? message)
    {
        Items = items;
        TotalCount = items.Count;
        TotalPages = items.Count > 0 ? 1 : 0;
        Success = message is null;
        Message = message ?? string.Empty;
    }

    public List<T> Items { get; init; } = [];

    public int TotalCount { get; init; }

    public int Total => TotalCount;

    public int Page { get; init; } = 1;

    public int TotalPages { get; init; }

    public bool Success { get; init; } = true;

    public string Message { get; init; } = string.Empty;
}
