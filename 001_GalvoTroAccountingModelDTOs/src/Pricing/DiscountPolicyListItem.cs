/*
 * Immutable row describing one discount policy for a list or search grid.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>
/// Slim DTO for list/search grid.
/// </summary>
public sealed record DiscountPolicyListItem
{
    public int Id { get; init; }
    public string PolicyCode { get; init; } = null!;
    public string PolicyName { get; init; } = null!;
    public string DiscountType { get; init; } = null!;
    public decimal DiscountValue { get; init; }
    /// <summary>
    /// AppliesTo falls back to "Both" and Priority to 100 when an initializer omits them.
    /// </summary>
    public string AppliesTo { get; init; } = "Both";
    public int Priority { get; init; } = 100;
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public bool IsActive { get; init; }
}
