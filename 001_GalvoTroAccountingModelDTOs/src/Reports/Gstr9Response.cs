using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Single record containing all data needed for GSTR-9 (Annual GST Return).
/// Aggregated from GSTR-1, GSTR-2B, and GSTR-3B data.
/// </summary>
public sealed record Gstr9Response
{
    // ========== Financial Year Info ==========
    public string FinancialYearLabel { get; init; }   // e.g. "FY 2025-26"
    public DateOnly FromDate { get; init; }
    public DateOnly ToDate { get; init; }

    // ========== Outward Supplies (from GSTR-1 / GSTR-3B) ==========
    public Gstr3bTaxLine OutwardTaxableSupplies { get; init; } = new();
    /// <summary>
    /// Tax lines default to new instances, so they are not null unless an initializer sets null.
    /// </summary>
    public Gstr3bTaxLine OutwardZeroRatedSupplies { get; init; } = new();
    public decimal OutwardNilExemptValue { get; init; }
    public decimal OutwardNonGstValue { get; init; }

    // ========== Input Tax Credit (from GSTR-3B / GSTR-2B) ==========
    public Gstr3bItcAvailable ItcAvailable { get; init; } = new();
    public decimal ItcReversed { get; init; }                     // Reversed as per GSTR-3B
    /// <summary>
    /// Not subtracted by NetItcAvailable; only ItcReversed reduces ItcAvailable.Total there.
    /// </summary>
    public decimal IneligibleItc { get; init; }                   // Sec 17(5) blocked credits

    /// <summary>Net ITC after reversals.</summary>
    public decimal NetItcAvailable => ItcAvailable.Total - ItcReversed;

    // ========== HSN-wise Summary ==========
    public List<Gstr1HsnItem> HsnSummary { get; init; } = [];

    // ========== Period Coverage ==========
    /// <summary>Number of monthly GSTR-1 returns covered in this FY.</summary>
    public int Gstr1PeriodsFiled { get; init; }
    /// <summary>
    /// Coverage reads as filed of total, e.g. 11 of 12 monthly returns.
    /// </summary>
    public int Gstr1PeriodsTotal { get; init; }
    public int Gstr3bPeriodsFiled { get; init; }
    public int Gstr3bPeriodsTotal { get; init; }
}

/// <summary>
/// Response for GSTR-9C (Reconciliation Statement).
/// 
/// Reconciles:
/// Table 5: Turnover per books vs returns
/// Table 6: Tax per books vs returns  
/// Table 7: ITC per books vs GSTR-3B/2B
/// </summary>
public sealed record Gstr9cResponse
{
    // ========== Reporting Period ==========
    public string FinancialYearLabel { get; init; }
    public DateOnly FromDate { get; init; }
    public DateOnly ToDate { get; init; }

    // ========== Table 5: Turnover Reconciliation ==========
    public decimal BooksTurnover { get; init; }        // From sales/receipts in system
    public decimal ReturnsTurnover { get; init; }      // Sum of all GSTR-1 filings
    /// <summary>
    /// Positive when books exceed returns, e.g. books 500000 and returns 480000 give 20000;
    /// negative when returns exceed books.
    /// </summary>
    public decimal TurnoverDifference => BooksTurnover - ReturnsTurnover;

    // ========== Table 6: Tax Reconciliation ==========
    public decimal TaxPayableAsPerReturns { get; init; }
    public decimal TaxPaidAsPerFiledReturns { get; init; }
    /// <summary>
    /// Positive when returns show more tax payable than paid, e.g. 90000 payable and 85000 paid
    /// give 5000.
    /// </summary>
    public decimal TaxDifference => TaxPayableAsPerReturns - TaxPaidAsPerFiledReturns;

    // ========== Table 7: ITC Reconciliation ==========
    public decimal NetItcAvailedAsPerBooks { get; init; }
    public decimal NetItcAvailedAsPerReturns { get; init; }
    /// <summary>
    /// Positive when books record more net ITC than the returns.
    /// </summary>
    public decimal ItcDifference => NetItcAvailedAsPerBooks - NetItcAvailedAsPerReturns;
}

/// <summary>
/// Detailed ITC register entry showing every credit (eligible or blocked).
/// </summary>
public sealed record ItcRegisterItem
{
    public int Id { get; init; }
    public string InvoiceNo { get; init; }
    public DateOnly InvoiceDate { get; init; }
    public string VendorName { get; init; }
    public string VendorGstin { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public bool IsItcEligible { get; init; }
    public decimal ItcClaimAmount { get; init; }
    public decimal ItcReversedAmount { get; init; }
    public string ItcIneligibleReason { get; init; } // e.g. "Motor Vehicle (Sec 17(5))"
    /// <summary>
    /// Stored as given rather than derived from ItcClaimAmount and ItcReversedAmount, unlike the
    /// computed NetItcAvailable on Gstr9Response.
    /// </summary>
    public decimal NetItcAvailable { get; init; }
}
