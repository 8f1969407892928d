using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Integrations;

/// <summary>One payment gateway the company can bind and test credentials for.</summary>
public sealed record GatewayCatalogItem
{
    public string ProviderCode { get; init; } = "";
    public string DisplayName { get; init; } = "";
    /// <summary>
    /// Description, LogoUrl and HelpUrl are optional and stay null when not supplied.
    /// </summary>
    public string? Description { get; init; }
    public string? LogoUrl { get; init; }
    public string? HelpUrl { get; init; }

    /// <summary>True for gateways the server actually has in code. Catalogue
    /// entries may ship with Available=false; the UI filters by this flag.</summary>
    public bool Available { get; init; }
    /// <summary>
    /// These flags are set independently of Available and of each other, so a gateway may list one
    /// environment, both or neither.
    /// </summary>
    public bool HasUat { get; init; }
    public bool HasProduction { get; init; }

    /// <summary>The credential fields this gateway expects, in form order.</summary>
    public IReadOnlyList<GatewayCatalogField> Fields { get; init; } = Array.Empty<GatewayCatalogField>();
}
