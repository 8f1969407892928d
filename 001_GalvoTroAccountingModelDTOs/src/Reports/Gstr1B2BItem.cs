namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record Gstr1B2BItem
{
    public required string InvoiceNo { get; init; }

    /// <summary>
    /// Not required, so an omitted date stays DateOnly.MinValue instead of failing construction.
    /// </summary>
    public DateOnly InvoiceDate { get; init; }

    public required string CustomerGstin { get; init; }

    public required string CustomerName { get; init; }

    public required string PlaceOfSupply { get; init; }

    public bool IsReverseCharge { get; init; }

    /// <summary>Grand total of the invoice — including rounding adjustment.</summary>
    public decimal InvoiceValue { get; init; }

    /// <summary>
    /// Value before tax; InvoiceValue adds the tax amounts and any rounding adjustment on top of
    /// it.
    /// </summary>
    public decimal TaxableValue { get; init; }

    /// <summary>0.00 for intra-state supplies — CGST + SGST applies instead.</summary>
    public decimal IgstAmount { get; init; }

    /// <summary>0.00 for inter-state supplies — IGST applies instead.</summary>
    public decimal CgstAmount { get; init; }

    /// <summary>0.00 for inter-state supplies — IGST applies instead.</summary>
    public decimal SgstAmount { get; init; }

    public decimal CessAmount { get; init; }
}
