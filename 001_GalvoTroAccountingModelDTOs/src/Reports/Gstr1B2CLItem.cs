namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// A single B2CL invoice row for GSTR-1.
///
/// A B2CL transaction must satisfy all three conditions:
///   1. Buyer did not provide a GSTIN (unregistered/composition dealer)
///   2. The supply is inter-state
///   3. Invoice value exceeds ₹1,00,000
///
/// B2CL invoices are always inter-state so CGST and SGST are always zero —
/// IGST is always used. Any transaction that fails any condition above must
/// be routed to B2CS instead.
/// </summary>
public sealed record Gstr1B2CLItem
{
    /// <summary>
    /// Nothing here enforces the B2CL conditions in the summary, so any value is accepted and
    /// routing to B2CS has to happen before a row is built.
    /// </summary>
    public required string InvoiceNo { get; init; }

    /// <summary>
    /// Not required, so an omitted date stays DateOnly.MinValue.
    /// </summary>
    public DateOnly InvoiceDate { get; init; }

    /// <summary>
    /// State or union territory where goods are being delivered.
    /// </summary>
    public required string PlaceOfSupply { get; init; }

    /// <summary>
    /// Grand total of the invoice — including rounding adjustment.
    /// Must be greater than ₹1,00,000.
    /// If this value is ≤ ₹1,00,000 the invoice must be routed to B2CS.
    /// </summary>
    public decimal InvoiceValue { get; init; }

    /// <summary>
    /// Excludes tax; InvoiceValue is this plus IGST, cess and rounding.
    /// </summary>
    public decimal TaxableValue { get; init; }

    /// <summary>
    /// IGST charged — always applicable for B2CL as it is always inter-state.
    /// No CGST or SGST for B2CL — ever.
    /// </summary>
    public decimal IgstAmount { get; init; }

    public decimal CessAmount { get; init; }
}
