/*
 * Carries one purchase document as a Purchase Register row: vendor details, taxable value and the
 * tax split into CGST, SGST and IGST amounts.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// A single purchase entry for the Purchase Register report.
/// </summary>
public sealed record PurchaseRegisterReportItem
{
    public int Id { get; init; }
    /// <summary>
    /// Defaults to an empty string when not set at initialisation.
    /// </summary>
    public string DocumentType { get; init; } = string.Empty;
    public string DocumentNo { get; init; } = string.Empty;
    public DateOnly DocumentDate { get; init; }
    public string VendorName { get; init; } = string.Empty;
    /// <summary>
    /// Nullable, so a vendor may have no GSTIN.
    /// </summary>
    public string? VendorGstin { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    /// <summary>
    /// Held as given; the record does not derive it from the three tax amounts.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }
    public decimal GrandTotal { get; init; }
}
