/*
 * Two sealed, init-only records carry the fields for creating and for updating a discount policy;
 * the update record repeats every create field and adds a RowVersion byte array.
 */
using System;
namespace GalvoTro.Accounting.Model.DTOs.Pricing;
public sealed record CreateDiscountPolicyRequest
{
    /// <summary>
    /// The null! initializer only silences nullable warnings, so PolicyCode, PolicyName or
    /// DiscountType stays null when a caller omits it.
    /// </summary>
    public string PolicyCode { get; init; } = null!;
    public string PolicyName { get; init; } = null!;
    public string DiscountType { get; init; } = null!;
    public decimal DiscountValue { get; init; }
    public decimal? MinQuantity { get; init; }
    public decimal? MinAmount { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Description { get; init; }
    /// <summary>
    /// An omitted AppliesTo becomes "Both", and an omitted Priority becomes 100.
    /// </summary>
    public string AppliesTo { get; init; } = "Both";
    public int Priority { get; init; } = 100;
    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? BrandId { get; init; }
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }
    public bool IsActive { get; init; } = true;
}
public sealed record UpdateDiscountPolicyRequest
{
    public string PolicyCode { get; init; } = null!;
    public string PolicyName { get; init; } = null!;
    public string DiscountType { get; init; } = null!;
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
    /// <summary>
    /// Unlike the create request, IsActive has no initializer here, so an omitted value is false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// An omitted RowVersion stays null despite the null! initializer.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
