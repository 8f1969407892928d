/*
 * Immutable summary record for one discount policy: its code, name, type, value, scope, priority
 * and active flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record DiscountPolicyListItem
{
    public int Id { get; init; }
    public string? PolicyCode { get; init; }
    public string? PolicyName { get; init; }
    public string? DiscountType { get; init; }
    public decimal DiscountValue { get; init; }
    public string? AppliesTo { get; init; } = "Both";
    /// <summary>
    /// Starts at 100 when an initializer leaves it unset.
    /// </summary>
    public int Priority { get; init; } = 100;
    public bool IsActive { get; init; }
}
