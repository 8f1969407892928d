using System;
using System.ComponentModel.DataAnnotations;
using GalvoTro.Accounting.Model.Common.Constants;
using GalvoTro.Accounting.Model.Validation;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// Discount policy create request.
/// DiscountType:  'Flat' (value = currency amount off) | 'Percentage' (value = percentage off).
/// AppliesTo:     'Sales' | 'Purchase' | 'Both' (default).
/// *Id filters:   ignored when null - matches when the line context matches; provide a tighter policy by populating fields.
/// </summary>
public sealed record CreateDiscountPolicyRequest
{
    /// <summary>
    /// = null! only silences the nullable warning; a body that omits the field leaves it null until
    /// [Required] rejects it during validation.
    /// </summary>
    [Required, StringLength(ValidationConstants.CodeMaxLength)]
    public string PolicyCode { get; init; } = null!;

    [Required, StringLength(ValidationConstants.NameMaxLength)]
    public string PolicyName { get; init; } = null!;

    [Required, StringLength(ValidationConstants.DateRangeTypeMaxLength)]
    public string DiscountType { get; init; } = null!;

    /// <summary>
    /// [Required] never fails on a non-nullable decimal, because an omitted value binds as 0. Any
    /// check of a missing value therefore falls to PositiveDecimal.
    /// </summary>
    [Required]
    [PositiveDecimal]
    public decimal DiscountValue { get; init; }

    [LengthRange(MinimumInclusive = 0)]
    public decimal? MinQuantity { get; init; }

    [LengthRange(MinimumInclusive = 0)]
    public decimal? MinAmount { get; init; }

    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }

    [StringLength(ValidationConstants.ReferenceMaxLength)]
    public string? Description { get; init; }

    [StringLength(ValidationConstants.StatusMaxLength)]
    public string AppliesTo { get; init; } = "Both";

    public int Priority { get; init; } = 100;

    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? BrandId { get; init; }
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }

    /// <summary>
    /// Omitting IsActive creates the policy active; the update request has no such default.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
