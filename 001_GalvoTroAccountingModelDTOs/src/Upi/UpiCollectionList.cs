namespace GalvoTro.Accounting.Model.DTOs.Upi;
/// <summary>List page payload — the board plus the tiles above it.</summary>
public sealed record UpiCollectionList
{
    /// <summary>The six board tiles, already computed for the tenant's local today.</summary>
    public required UpiSummaryDto Summary { get; init; } = new();
    /// <summary>
    /// Holds only the current page of rows. TotalCount counts the whole filtered set, so paging
    /// must use it rather than Items.Count.
    /// </summary>
    public required IReadOnlyList<UpiCollectionDto> Items { get; init; } = [];
    /// <summary>Rows matching the filter before the page is cut.</summary>
    public int TotalCount { get; init; }
}
