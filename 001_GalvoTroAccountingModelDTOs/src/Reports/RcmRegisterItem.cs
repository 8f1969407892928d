/*
 * Immutable record holding one row of the RCM register; all eleven properties are required and
 * init-only, and records with equal values compare equal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Row line for the RCM Register items.
/// </summary>
public sealed record RcmRegisterItem
{
    public required int Id { get; init; }

    public required string InvoiceNo { get; init; }

    public required DateOnly InvoiceDate { get; init; }

    public required string VendorName { get; init; }

    public required string VendorGstin { get; init; }

    public required decimal TaxableAmount { get; init; }

    public required decimal IgstAmount { get; init; }

    public required decimal CgstAmount { get; init; }

    public required decimal SgstAmount { get; init; }

    public required decimal CessAmount { get; init; }

    /// <summary>
    /// Stored as supplied rather than computed here, so this record does not check that it equals
    /// the IGST, CGST, SGST and cess amounts added together.
    /// </summary>
    public required decimal TotalTaxAmount { get; init; }
}
