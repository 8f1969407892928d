namespace GalvoTro.Accounting.Model.DTOs.GstCompliance;

/// <summary>
/// Request DTO for creating a new place-of-supply rule.
/// </summary>
public sealed record CreatePlaceOfSupplyRuleRequest
{
    /// <summary>
    /// Business code for this rule.
    /// </summary>
    public string RuleCode { get; init; } = default!;

    /// <summary>
    /// Human-readable name for this rule.
    /// </summary>
    public string RuleName { get; init; } = default!;

    /// <summary>
    /// Type of supply.
    /// </summary>
    public string SupplyType { get; init; } = default!;

    /// <summary>
    /// Source GST state ID.
    /// </summary>
    public int? FromStateId { get; init; }

    /// <summary>
    /// Destination GST state ID.
    /// </summary>
    public int? ToStateId { get; init; }

    /// <summary>
    /// Tax treatment result.
    /// </summary>
    public string TaxTreatmentResult { get; init; } = default!;

    /// <summary>
    /// Optional description or notes about this rule.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Whether this rule is active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
