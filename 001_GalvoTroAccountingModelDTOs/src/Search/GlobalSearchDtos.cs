/*
 * Data shapes for global search: a response echoes the query and holds hits, each with type, id,
 * title, optional subtitle and badge, and route.
 */
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Search;

public sealed class GlobalSearchHit
{
    public string Type { get; set; } = string.Empty;
    public int Id { get; set; }
    public string Title { get; set; } = string.Empty;
    public string? Subtitle { get; set; }
    public string? Badge { get; set; }
    public string Route { get; set; } = string.Empty;
}

public sealed class GlobalSearchResponse
{
    public string Query { get; set; } = string.Empty;
    /// <summary>
    /// Initialized to an empty list, so an unset response serializes no hits rather than null.
    /// </summary>
    public List<GlobalSearchHit> Hits { get; set; } = new List<GlobalSearchHit>();
}
