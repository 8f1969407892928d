/*
 * Holds one row of an e-invoice register report as an immutable record with value equality.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record EInvoiceRegisterItem
{
    public int Id { get; init; }
    public string? InvoiceNo { get; init; }
    public DateOnly InvoiceDate { get; init; }
    public string? CustomerName { get; init; }
    public string? Irn { get; init; }
    public string? IrnStatus { get; init; }
    public string? AckNo { get; init; }
    /// <summary>
    /// A nullable DateTime with time of day, so a row can have no acknowledgement date.
    /// </summary>
    public DateTime? AckDate { get; init; }
    public decimal GrandTotal { get; init; }
}
