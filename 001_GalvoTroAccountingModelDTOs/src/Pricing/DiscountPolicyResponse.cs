/*
 * Holds one discount policy as an immutable record: every property is init-only, so a changed copy
 * is made with a with-expression rather than by assigning to this one.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pricing;

/// <summary>A discount rule with its validity dates, scope and priority.
/// DiscountType is a wire string.</summary>
public sealed record DiscountPolicyResponse
{
    public int Id { get; init; }
    public string PolicyCode { get; init; } = "";
    public string PolicyName { get; init; } = "";
    public string DiscountType { get; init; } = "";
    public decimal DiscountValue { get; init; }
    /// <summary>
    /// Null here means no limit or date was given. The record itself does not compare EffectiveFrom
    /// with EffectiveTo.
    /// </summary>
    public decimal? MinQuantity { get; init; }
    public decimal? MinAmount { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// Starts as "Both", and Priority as 100, when the creator leaves them unset.
    /// </summary>
    public string AppliesTo { get; init; } = "Both";
    public int Priority { get; init; } = 100;
    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? BrandId { get; init; }
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Starts as an empty array rather than null.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}
