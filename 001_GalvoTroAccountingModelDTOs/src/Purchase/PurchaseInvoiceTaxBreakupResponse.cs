/*
 * Carries one tax code's share of a purchase invoice's tax, split into CGST, SGST, IGST and cess
 * amounts.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseInvoiceTaxBreakupResponse
{
    public int Id { get; init; }

    public int PurchaseInvoiceId { get; init; }

    public int TaxCodeId { get; init; }

    public string TaxCodeName { get; init; } = null!;

    public decimal TaxPercentage { get; init; }

    public decimal TaxableAmount { get; init; }

    public decimal CgstAmount { get; init; }

    public decimal SgstAmount { get; init; }

    public decimal IgstAmount { get; init; }

    public decimal CessAmount { get; init; }

    /// <summary>
    /// This total is held as its own value. The record does not sum the component amounts into it.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    public bool IsItcEligible { get; init; }

    public bool IsActive { get; init; }

    public byte[] RowVersion { get; init; } = null!;
}
