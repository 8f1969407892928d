/*
 * Returns one place-of-supply rule in full, pairing each optional state ID with a nullable state
 * name.
 */
namespace GalvoTro.Accounting.Model.DTOs.GstCompliance;

/// <summary>
/// Response DTO for getting full place-of-supply rule.
/// </summary>
public sealed record PlaceOfSupplyRuleResponse
{
    public int Id { get; init; }
    public string RuleCode { get; init; } = default!;
    public string RuleName { get; init; } = default!;
    public string SupplyType { get; init; } = default!;
    /// <summary>
    /// Nullable like ToStateId, so a rule may leave either state unset.
    /// </summary>
    public int? FromStateId { get; init; }
    public string? FromStateName { get; init; }
    public int? ToStateId { get; init; }
    public string? ToStateName { get; init; }
    public string TaxTreatmentResult { get; init; } = default!;
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Matches UpdatePlaceOfSupplyRuleRequest.RowVersion, which that request uses for optimistic
    /// concurrency control.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
