namespace GalvoTro.Accounting.Model.DTOs.Voucher;

/// <summary>
/// Lightweight list row for the series management page.
/// Avoids loading full voucher type detail for display-only contexts.
/// </summary>
public sealed record VoucherSeriesListItem
{
    public int Id { get; init; }
    public int VoucherTypeId { get; init; }

    /// <summary>Denormalised from VoucherTypes.TypeName for display convenience.</summary>
    public string? VoucherTypeName { get; init; }

    public string SeriesCode { get; init; } = null!;
    public string SeriesName { get; init; } = null!;
    public string? Prefix { get; init; }
    /// <summary>
    /// Only the current number is carried; the start number and padding are left out of the list
    /// row.
    /// </summary>
    public int CurrentNumber { get; init; }
    public bool IsActive { get; init; }
}
