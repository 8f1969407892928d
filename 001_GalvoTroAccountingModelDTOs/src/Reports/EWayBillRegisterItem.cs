/*
 * Holds one row of an e-way bill register report as an immutable record.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record EwayBillRegisterItem
{
    public int Id { get; init; }
    public string? InvoiceNo { get; init; }
    public DateOnly InvoiceDate { get; init; }
    public string? CustomerName { get; init; }
    public string? EwayBillNo { get; init; }
    /// <summary>
    /// A nullable DateTime that keeps the time of day, while InvoiceDate is a DateOnly that is
    /// always set.
    /// </summary>
    public DateTime? EwayBillDate { get; init; }
    public string? EwayBillStatus { get; init; }
    public decimal GrandTotal { get; init; }
}
