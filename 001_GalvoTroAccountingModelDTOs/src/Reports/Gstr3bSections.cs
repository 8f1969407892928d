/*
 * Value records for GSTR-3B rows: a tax line with four tax heads and an ITC split into five
 * sources. Each computes its total on every read.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>Tax amounts in a GSTR-3B row.</summary>
public sealed record Gstr3bTaxLine
{
    public decimal TaxableValue { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    /// <summary>
    /// The total excludes TaxableValue, so CGST 9 + SGST 9 + Cess 1 gives 19. Gstr3bResponse adds
    /// two of these totals to get TotalTaxPayable.
    /// </summary>
    public decimal TotalTaxAmount => IgstAmount + CgstAmount + SgstAmount + CessAmount;
}

/// <summary>ITC available classification for GSTR-3B.</summary>
public sealed record Gstr3bItcAvailable
{
    public decimal ImportOfGoods { get; init; }
    public decimal ImportOfServices { get; init; }
    public decimal InwardReverseCharge { get; init; }
    public decimal IsdCredit { get; init; }
    public decimal AllOtherItc { get; init; }
    /// <summary>
    /// Gstr3bResponse.NetItcAvailable subtracts ItcReversed from this sum.
    /// </summary>
    public decimal Total => ImportOfGoods + ImportOfServices + InwardReverseCharge + IsdCredit + AllOtherItc;
}
