namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Summary row with no invoice number, one per place of supply and tax rate, so two rows sharing
/// both would duplicate a group.
/// </summary>
public sealed record Gstr1B2CSItem
{
    public required string PlaceOfSupply { get; init; }

    public decimal TaxRate { get; init; }

    public decimal TaxableValue { get; init; }

    /// <summary>0.00 for intra-state supplies — CGST + SGST applies instead.</summary>
    public decimal IgstAmount { get; init; }

    /// <summary>0.00 for inter-state supplies — IGST applies instead.</summary>
    public decimal CgstAmount { get; init; }

    /// <summary>0.00 for inter-state supplies — IGST applies instead.</summary>
    public decimal SgstAmount { get; init; }

    public decimal CessAmount { get; init; }
}
