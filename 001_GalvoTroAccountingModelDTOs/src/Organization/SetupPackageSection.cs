namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>
/// A display-only summary of one area a setup package initialises — geographies, currencies, payment
/// methods, etc. Derived from the package definition JSON; it drives the pre-application preview and
/// carries no validation or post-setup wiring.
/// </summary>
public sealed record SetupPackageSection
{
    /// <summary>Stable identifier for the section, e.g. "currency" or "mastersAndSetup.paymentMethods".</summary>
    public required string Key { get; init; }

    /// <summary>Human-readable heading, e.g. "Currencies".</summary>
    public required string Title { get; init; }

    /// <summary>
    /// Unlike Key and Title this is optional, so it may be null and the preview must render without
    /// it.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>True when the section must be present for the package to be applied; false when it is optional.</summary>
    public bool IsRequired { get; init; }

    /// <summary>The items this section brings into the company (already display-ready, deduplicated).</summary>
    public IReadOnlyList<string> Items { get; init; } = Array.Empty<string>();
}
