/*
 * Holds mutable classes that describe how far product setup has progressed. A readiness report is
 * made of foundation checks and per-entity counts broken down by field. A query filters and pages
 * setup rows, and a generic page wrapper carries the rows back. Every string defaults to an empty
 * string and every list to an empty list, so only the nullable query filters start out null.
 */
using System.Collections.Generic;


namespace GalvoTro.Accounting.Model.DTOs.ProductSetup;
public sealed class SetupIssue
{
    public string Field { get; set; } = "";

    public bool Required { get; set; }
}

public sealed class ReadinessResponse
{
    public List<FoundationCheck> Foundation { get; set; } = new();

    public List<EntityReadiness> Entities { get; set; } = new();
}

public sealed class FoundationCheck
{
    public string Key { get; set; } = "";

    public string Label { get; set; } = "";

    public bool Required { get; set; }

    public bool Ok { get; set; }

    public string Why { get; set; } = "";

    public string Detail { get; set; } = "";

    public string Href { get; set; } = "";
}

public sealed class EntityReadiness
{
    public string Entity { get; set; } = "";

    public string Label { get; set; } = "";

    public int Total { get; set; }

    public int Ready { get; set; }

    public int Complete { get; set; }

    public List<FieldReadiness> Fields { get; set; } = new();
}

public sealed class FieldReadiness
{
    public string Field { get; set; } = "";

    public string Label { get; set; } = "";

    public string Why { get; set; } = "";

    public int MissingRequired { get; set; }

    public int MissingRecommended { get; set; }
}

public sealed class SetupQuery
{
    public string? Search { get; set; }

    public string? Missing { get; set; }

    public int? CategoryId { get; set; }

    public int? BrandId { get; set; }

    public string? ItemType { get; set; }

    /// <summary>
    /// Paging starts at page 1 with 25 rows per page when the caller sets neither value.
    /// </summary>
    public int Page { get; set; } = 1;

    public int PageSize { get; set; } = 25;


    public int? Id { get; set; }

    public string? Scope { get; set; }
}

public sealed class SetupPage<T>
{
    public List<T> Rows { get; set; } = new();

    public int TotalCount { get; set; }

    public int Page { get; set; }

    public int PageSize { get; set; }
}
