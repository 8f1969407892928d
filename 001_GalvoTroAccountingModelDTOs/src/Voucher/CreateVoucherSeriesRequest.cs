/*
 * Carries the validated body for creating a voucher numbering series, using DataAnnotations
 * attributes whose length limits come from the VoucherSeries constants.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Request body for creating a new voucher numbering series.
/// </summary>
public sealed record CreateVoucherSeriesRequest
{
    /// <summary>
    /// Required never fails on a non-nullable int, so it is the Range check that rejects a missing
    /// or zero id.
    /// </summary>
    [Required]
    [Range(1, int.MaxValue, ErrorMessage = "VoucherTypeId must be a positive integer.")]
    public int VoucherTypeId { get; init; }

    [Required]
    [StringLength(
        VoucherSeries.SeriesCodeMaxLength,
        ErrorMessage = "SeriesCode exceeds {1} characters.")]
    [RegularExpression(
        @"^[A-Z0-9\-]+$",
        ErrorMessage = "SeriesCode may only contain uppercase letters, digits, and hyphens.")]
    public string SeriesCode { get; init; } = null!;

    [Required]
    [StringLength(
        VoucherSeries.SeriesNameMaxLength,
        MinimumLength = 1,
        ErrorMessage = "SeriesName exceeds {1} characters.")]
    public string SeriesName { get; init; } = null!;

    [StringLength(
        VoucherSeries.PrefixMaxLength,
        ErrorMessage = "Prefix exceeds {1} characters.")]
    public string? Prefix { get; init; }

    /// <summary>
    /// An omitted field keeps its initializer, so a new series defaults to start 1, current 1,
    /// padding 5 and active.
    /// </summary>
    [Range(1, int.MaxValue, ErrorMessage = "StartNumber must be at least 1.")]
    public int StartNumber { get; init; } = 1;

    [Range(1, int.MaxValue, ErrorMessage = "CurrentNumber must be at least 1.")]
    public int CurrentNumber { get; init; } = 1;

    [Range(1, 10, ErrorMessage = "NumberPadding must be between 1 and 10.")]
    public int NumberPadding { get; init; } = 5;

    public bool IsActive { get; init; } = true;
}
