/*
 * Reads a tax rule with its tax code's id and name, priority, effective dates and RowVersion. A
 * rule is created from the same fields, without IsActive.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// A rule picks a tax code for a transaction; its conditions are kept separately.
/// </summary>
public sealed record TaxRuleResponse
{
    public int Id { get; init; }
    public string RuleCode { get; init; } = string.Empty;
    public string RuleName { get; init; } = string.Empty;
    public int TaxCodeId { get; init; }
    public string TaxCodeName { get; init; } = string.Empty;
    public int Priority { get; init; }
    /// <summary>
    /// Both ends of the effective range are nullable, so either end can be left open.
    /// </summary>
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateTaxRuleRequest
{
    public string RuleCode { get; init; } = string.Empty;
    public string RuleName { get; init; } = string.Empty;
    public int TaxCodeId { get; init; }
    public int Priority { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
}
