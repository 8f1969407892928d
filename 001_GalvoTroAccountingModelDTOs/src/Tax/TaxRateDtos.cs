namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// Request payload for adding a new immutable tax rate/version to a code.
/// </summary>
public sealed record CreateTaxRateRequest
{
    /// <summary>
    /// Gets the tax code identifier this rate belongs to.
    /// </summary>
    public required int TaxCodeId { get; init; }

    /// <summary>
    /// Gets the total rate percentage.
    /// </summary>
    public required decimal RatePercentage { get; init; }

    /// <summary>
    /// Gets the inclusive valid-from date.
    /// </summary>
    public required DateOnly EffectiveFrom { get; init; }

    /// <summary>
    /// Gets the optional inclusive valid-to date. Null means open-ended.
    /// </summary>
    public DateOnly? EffectiveTo { get; init; }

    /// <summary>
    /// Gets optional minimum eligible taxable amount threshold.
    /// </summary>
    public decimal? MinTaxableAmount { get; init; }

    /// <summary>
    /// Gets optional maximum eligible taxable amount threshold.
    /// </summary>
    public decimal? MaxTaxableAmount { get; init; }
}

/// <summary>
/// Request payload for updating allowed mutable fields on an existing rate version.
/// </summary>
/// <remarks>
/// Effective period, tax code assignment, and ID cannot be updated.
/// </remarks>
public sealed record UpdateTaxRateRequest
{
    /// <summary>
    /// Gets the updated total rate percentage.
    /// </summary>
    public required decimal RatePercentage { get; init; }

    /// <summary>
    /// Gets the updated optional end-date constraint.
    /// </summary>
    public DateOnly? EffectiveTo { get; init; }

    /// <summary>
    /// Gets the updated optional minimum taxable amount threshold.
    /// </summary>
    public decimal? MinTaxableAmount { get; init; }

    /// <summary>
    /// Gets the updated optional maximum taxable amount threshold.
    /// </summary>
    public decimal? MaxTaxableAmount { get; init; }

    /// <summary>
    /// Gets optimistic concurrency token for validating parallel edits.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
