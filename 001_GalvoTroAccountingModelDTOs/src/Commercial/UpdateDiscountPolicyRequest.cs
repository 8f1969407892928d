/*
 * Carries the fields a client sends to change an existing discount policy, checked by
 * data-annotation attributes; it repeats the create request's fields and adds a required row
 * version byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;
using GalvoTro.Accounting.Model.Common.Constants;
using GalvoTro.Accounting.Model.Validation;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// Discount policy update request - same semantics as <see cref="CreateDiscountPolicyRequest"/>.
/// </summary>
public sealed record UpdateDiscountPolicyRequest
{
    [Required, StringLength(ValidationConstants.CodeMaxLength)]
    public string PolicyCode { get; init; } = null!;

    [Required, StringLength(ValidationConstants.NameMaxLength)]
    public string PolicyName { get; init; } = null!;

    [Required, StringLength(ValidationConstants.DateRangeTypeMaxLength)]
    public string DiscountType { get; init; } = null!;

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

    /// <summary>
    /// Defaults to Both when omitted; StringLength checks only the length, not which value was
    /// sent.
    /// </summary>
    [StringLength(ValidationConstants.StatusMaxLength)]
    public string AppliesTo { get; init; } = "Both";

    /// <summary>
    /// Defaults to 100 when omitted, as in the create request.
    /// </summary>
    public int Priority { get; init; } = 100;

    public int? ProductId { get; init; }
    public int? CategoryId { get; init; }
    public int? BrandId { get; init; }
    public int? CustomerId { get; init; }
    public int? VendorId { get; init; }

    /// <summary>
    /// Unlike the create request, this has no default, so a client that leaves it out sends false.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Required, so a request without this byte array fails validation.
    /// </summary>
    [Required]
    public byte[] RowVersion { get; init; } = null!;
}
