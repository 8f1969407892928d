namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Output for the GSTR-3B summary report (Table 3.1 and Table 4).
/// </summary>
public sealed record Gstr3bResponse
{
    /// <summary>
    /// Unlike the register rows, these dates are not required, so an initializer that omits one
    /// leaves it at default(DateOnly), 1 January 0001. NetItcAvailable and TotalTaxPayable are
    /// worked out on every read rather than stored, so a copy made with `with` reports totals from
    /// its own tax lines and ItcReversed.
    /// </summary>
    public DateOnly FromDate { get; init; }

    /// <summary>
    /// Holds a calendar date only, with no time or time zone; this type does not itself check that
    /// ToDate falls on or after FromDate.
    /// </summary>
    public DateOnly ToDate { get; init; }

    /// <summary>
    /// GSTR-3B Table 3.1(a) — Outward taxable supplies (taxable, not 0-rated or nil-exempt).
    /// </summary>
    public Gstr3bTaxLine OutwardTaxableSupplies { get; init; } = new();

    /// <summary>
    /// GSTR-3B Table 3.1(b) — Outward taxable supplies to SEZ or Deemed Export (0-rated).
    /// </summary>
    public Gstr3bTaxLine OutwardZeroRatedSupplies { get; init; } = new();

    /// <summary>
    /// GSTR-3B Table 3.1(c) — Outward tax-exempt/nil-rated supplies (no tax column).
    /// </summary>
    public decimal OutwardNilExemptValue { get; init; }

    /// <summary>
    /// GSTR-3B Table 3.1(e) — Outward supplies of goods and services which are outside the scope of GST.
    /// </summary>
    public decimal OutwardNonGstValue { get; init; }

    /// <summary>
    /// GSTR-3B Table 3.1(d) — Inward supplies on which tax is payable on reverse charge.
    /// </summary>
    public Gstr3bTaxLine InwardReverseChargeSupplies { get; init; } = new();

    /// <summary>
    /// GSTR-3B Table 4(A) — ITC available from Inputs, Capital Goods, and Input Services.
    /// </summary>
    public Gstr3bItcAvailable ItcAvailable { get; init; } = new();

    /// <summary>
    /// Tax on outward credit notes.
    /// </summary>
    public decimal OutwardCreditNoteTax { get; init; }

    /// <summary>
    /// Tax on outward debit notes.
    /// </summary>
    public decimal OutwardDebitNoteTax { get; init; }

    /// <summary>
    /// GSTR-3B Table 4(B)(2) — ITC Reversed from Purchase Credit Notes.
    /// </summary>
    public decimal ItcCreditNotes { get; init; }

    /// <summary>
    /// ITC from purchase debit notes.
    /// </summary>
    public decimal ItcDebitNotes { get; init; }

    /// <summary>
    /// GSTR-3B Table 4(B) — ITC reversed.
    /// </summary>
    public decimal ItcReversed { get; init; }

    /// <summary>
    /// GSTR-3B Table 4(D)(1) — Ineligible ITC (Section 17(5) blocked ITC on Inputs and Input Services).
    /// </summary>
    public decimal IneligibleItc { get; init; }

    /// <summary>
    /// Net ITC available after reversals.
    /// </summary>
    public decimal NetItcAvailable => ItcAvailable.Total - ItcReversed;

    /// <summary>
    /// Inward exempt/nil-rated supplies.
    /// </summary>
    public decimal InwardNilExemptValue { get; init; }

    /// <summary>
    /// Tax payable on outward taxable supplies and reverse-charge inward supplies (Table 3.1(a) + Table 3.1(d)).
    /// </summary>
    public decimal TotalTaxPayable => OutwardTaxableSupplies.TotalTaxAmount + InwardReverseChargeSupplies.TotalTaxAmount;
}
