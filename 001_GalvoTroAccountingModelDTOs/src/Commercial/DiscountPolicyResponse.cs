/*
 * Holds one discount policy as an immutable record whose init-only properties are set once through
 * an object initializer; nullable fields stay null when not supplied, while AppliesTo and Priority
 * fall back to their initializer values.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record DiscountPolicyResponse
{
    public int Id { get; init; }
    public string PolicyCode { get; init; } = default!;
    public string PolicyName { get; init; } = default!;
    public string DiscountType { get; init; } = default!;
    public decimal DiscountValue { get; init; }
    public decimal? MinQuantity { get; init; }
    public decimal? MinAmount { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    public string AppliesTo { get; init; } = "Both";
    public int Priority { get; init; } = 100;
    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? BrandId { get; init; }
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The default! initializer only quiets nullable warnings, so this stays null unless it is set,
    /// and record equality compares the array by reference rather than by content.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
