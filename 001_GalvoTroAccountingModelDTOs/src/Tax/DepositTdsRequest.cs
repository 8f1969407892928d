namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// Request body for <c>POST /api/tds/vouchers/{id}/deposit</c> — the Challan 280
/// details the user fills in after paying the TDS amount at the bank. <see cref="BsrCode"/>
/// is the 7-character BSR code printed on the challan.
/// </summary>
public sealed record DepositTdsRequest
{
    public string? ChallanNo { get; init; }
    /// <summary>
    /// Not nullable, so an omitted date binds to DateOnly's default (1 January 0001) rather than
    /// null.
    /// </summary>
    public DateOnly ChallanDate { get; init; }
    public string? BsrCode { get; init; }
    public decimal? DepositedAmount { get; init; }
    public string? CertificateNo { get; init; }
    public DateOnly? CertificateDate { get; init; }
}
