/*
 * Two flat records carry a TDS section's code, description, payment nature, rates and thresholds:
 * TdsSectionItem as read, with its Id, and SaveTdsSectionRequest as sent for saving, holding every
 * field except Id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

// ── TDS Section (global master catalogue) ─────────────────────────────────

public sealed record TdsSectionItem
{
    public int     Id          { get; init; }
    public string  SectionCode { get; init; } = "";
    public string  Description { get; init; } = "";
    public string  NatureOfPayment { get; init; } = "";
    public bool    IsTcs          { get; init; }
    public decimal RateIndividual { get; init; }
    public decimal RateOther      { get; init; }
    /// <summary>
    /// Defaults to 20 when an object initializer omits it, matching the default in
    /// SaveTdsSectionRequest.
    /// </summary>
    public decimal RateNoPan      { get; init; } = 20m;
    /// <summary>
    /// Both thresholds are nullable, so a section can carry neither, one or both limits.
    /// </summary>
    public decimal? ThresholdSingle { get; init; }
    public decimal? ThresholdAnnual { get; init; }
    public bool    IsActive         { get; init; } = true;
    public byte[]? RowVersion       { get; init; }
}

public sealed record SaveTdsSectionRequest
{
    public string SectionCode { get; init; } = "";
    public string Description { get; init; } = "";
    public string NatureOfPayment { get; init; } = "";
    public bool    IsTcs          { get; init; }
    public decimal RateIndividual { get; init; }
    public decimal RateOther      { get; init; }
    public decimal RateNoPan      { get; init; } = 20m;
    public decimal? ThresholdSingle { get; init; }
    public decimal? ThresholdAnnual { get; init; }
    /// <summary>
    /// Defaults to true, so a request that never sets IsActive describes an active section.
    /// </summary>
    public bool    IsActive         { get; init; } = true;
    public byte[]? RowVersion       { get; init; }
}
