namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// A single export invoice row for GSTR-1.
///
/// Exports carry IGST only — CGST and SGST do not apply.
/// </summary>
public sealed record Gstr1ExportItem
{
    public required string InvoiceNo { get; init; }

    public DateOnly InvoiceDate { get; init; }

    public required string CustomerName { get; init; }

    /// <summary>
    /// GST treatment for the export sub-classification.
    ///
    /// "Export with Tax"     → exported with payment of IGST
    ///
    /// "Export without Tax"  → exported under LUT or Bond
    ///                         → no tax paid
    /// </summary>
    public required string SupplyCategory { get; init; }

    /// <summary>
    /// True  = exported with payment of IGST
    /// False = exported under LUT or Bond without payment of tax
    /// </summary>
    public bool WithPaymentOfTax { get; init; }

    /// <summary>
    /// Value of the export invoice in rupees.
    /// </summary>
    public decimal InvoiceValue { get; init; }

    public decimal TaxableValue { get; init; }

    /// <summary>
    /// Zero when WithPaymentOfTax is false, since LUT or Bond exports pay no tax. Nothing ties that
    /// flag to SupplyCategory or to this amount, so all three must be set to agree.
    /// </summary>
    public decimal IgstAmount { get; init; }
}
