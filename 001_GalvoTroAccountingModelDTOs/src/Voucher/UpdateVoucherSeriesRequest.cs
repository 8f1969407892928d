/*
 * Validates the body for changing an existing voucher numbering series, with the same code pattern
 * and length limits as creation but no default values.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Request body for updating an existing voucher numbering series.
/// </summary>
public sealed record UpdateVoucherSeriesRequest
{
    [Required]
    [Range(1, int.MaxValue)]
    public int VoucherTypeId { get; init; }

    [Required]
    [StringLength(VoucherSeries.SeriesCodeMaxLength)]
    [RegularExpression(
        @"^[A-Z0-9\-]+$",
        ErrorMessage = "SeriesCode may only contain uppercase letters, digits, and hyphens.")]
    public string SeriesCode { get; init; } = null!;

    [Required]
    [StringLength(VoucherSeries.SeriesNameMaxLength, MinimumLength = 1)]
    public string SeriesName { get; init; } = null!;

    [StringLength(VoucherSeries.PrefixMaxLength)]
    public string? Prefix { get; init; }

    /// <summary>
    /// With no initializers, an omitted number arrives as 0 and fails its Range check, and an
    /// omitted IsActive becomes false.
    /// </summary>
    [Range(1, int.MaxValue)]
    public int StartNumber { get; init; }

    [Range(1, int.MaxValue)]
    public int CurrentNumber { get; init; }

    [Range(1, 10)]
    public int NumberPadding { get; init; }

    public bool IsActive { get; init; }

    /// <summary>Optimistic-concurrency token.</summary>
    public byte[]? RowVersion { get; init; }
}
