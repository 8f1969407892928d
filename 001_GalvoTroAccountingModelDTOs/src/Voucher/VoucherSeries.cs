namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>Field lengths of a voucher numbering series.</summary>
public static class VoucherSeries
{
    public const int SeriesCodeMaxLength = 20;
    public const int SeriesNameMaxLength = 100;
    public const int PrefixMaxLength = 20;
}
