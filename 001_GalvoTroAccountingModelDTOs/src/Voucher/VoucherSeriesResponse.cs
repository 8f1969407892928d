/*
 * Record describing a numbering series for one voucher type, holding its prefix, start and current
 * numbers, padding width, active flag and row version bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Voucher;

public sealed record VoucherSeriesResponse
{
    public int Id { get; init; }
    public int VoucherTypeId { get; init; }
    public string VoucherTypeName { get; init; }
    public string SeriesCode { get; init; }
    public string SeriesName { get; init; }
    public string? Prefix { get; init; }
    public int StartNumber { get; init; }
    public int CurrentNumber { get; init; }
    public int NumberPadding { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; }
}
