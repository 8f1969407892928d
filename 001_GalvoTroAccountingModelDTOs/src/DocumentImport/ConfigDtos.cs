namespace GalvoTro.Accounting.Model.DTOs.DocumentImport;

/// <summary>A configured AI provider as returned by the API — the API key is masked, never returned in full.</summary>
public sealed record AiSettingResponse
{
    public int Id { get; init; }
    public string ProviderCode { get; init; } = default!;
    public string DisplayName { get; init; } = default!;
    public string Model { get; init; } = default!;
    public string? BaseUrl { get; init; }
    /// <summary>e.g. <c>sk-…•••1234</c>, or null when no key is configured (Ollama).</summary>
    public string? ApiKeyMasked { get; init; }
    public bool IsDefault { get; init; }
    public bool IsEnabled { get; init; }
}

/// <summary>Create or update a provider. An empty/null <see cref="ApiKey"/> on update keeps the existing key.</summary>
public sealed record SaveAiSettingRequest
{
    /// <summary>
    /// default! only quiets nullable warnings, so a request body that omits this field still leaves
    /// it null at runtime.
    /// </summary>
    public string ProviderCode { get; init; } = default!;   // OpenAi | Claude | Gemini | Ollama
    public string DisplayName { get; init; } = default!;
    public string Model { get; init; } = default!;
    public string? BaseUrl { get; init; }
    public string? ApiKey { get; init; }
    public bool IsDefault { get; init; }
    /// <summary>
    /// A request that leaves this out creates an enabled provider, while an omitted IsDefault stays
    /// false.
    /// </summary>
    public bool IsEnabled { get; init; } = true;
}

/// <summary>Result of a live test call against a provider.</summary>
public sealed record AiTestResult(bool Success, string Message);

/// <summary>A reusable extraction profile returned by the API.</summary>
public sealed record ImportTemplateResponse
{
    public int Id { get; init; }
    public string TemplateName { get; init; } = default!;
    public string PartyType { get; init; } = default!;      // Customer | Vendor | Any
    /// <summary>
    /// Both ids are nullable, and nothing in this record ties which one is set to PartyType.
    /// </summary>
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }
    public string? PartyName { get; init; }
    public string DocumentType { get; init; } = default!;   // SalesOrder | PurchaseOrder
    public string? Instructions { get; init; }
    /// <summary>
    /// Starts as an empty dictionary rather than null, so a template without hints enumerates as
    /// zero entries.
    /// </summary>
    public Dictionary<string, string> FieldHints { get; init; } = new();
    public bool PricesIncludeTax { get; init; }
    public int? DefaultWarehouseId { get; init; }
    public int? DefaultTaxCodeId { get; init; }
    public int? DefaultUomId { get; init; }
    public string? PreferredProviderCode { get; init; }
    public bool IsActive { get; init; }
}
