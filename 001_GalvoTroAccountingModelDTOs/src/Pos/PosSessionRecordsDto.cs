/*
 * Carry an end-of-shift POS session summary: the session itself, bill and void counts, sales and
 * tax totals, per-payment-mode totals as a list of PosPaymentModeTotal, cash figures for till
 * reconciliation, and optional detailed shift entries.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Totals for one payment mode within a session.</summary>
public sealed record PosPaymentModeTotal
{
    /// <summary>
    /// Defaults to an empty string when not set.
    /// </summary>
    public string Mode { get; init; } = "";
    public int Count { get; init; }
    public decimal Amount { get; init; }
}

/// <summary>End-of-shift rollup for a session.</summary>
public sealed record PosSessionSummaryDto
{
    /// <summary>
    /// Defaults to a new PosSessionDto, so Session is non-null unless explicitly set to null.
    /// </summary>
    public PosSessionDto Session { get; init; } = new();
    public int BillCount { get; init; }
    public int VoidCount { get; init; }
    public decimal VoidAmount { get; init; }
    public decimal GrossSales { get; init; }
    public decimal DiscountTotal { get; init; }
    public decimal TaxableTotal { get; init; }
    public decimal TaxTotal { get; init; }
    public decimal NetSales { get; init; }
    public string? FirstBillNo { get; init; }
    public string? LastBillNo { get; init; }
    /// <summary>
    /// Like Entries, defaults to an empty array, so an unset list enumerates as empty rather than
    /// null.
    /// </summary>
    public IReadOnlyList<PosPaymentModeTotal> ByMode { get; init; } = Array.Empty<PosPaymentModeTotal>();

    public decimal OpeningCash { get; init; }
    public decimal CashSales { get; init; }
    public decimal ExpectedCash { get; init; }

    // Till reconciliation.
    public int ReturnCount { get; init; }
    public decimal ReturnAmount { get; init; }
    public decimal CashRefunds { get; init; }
    public decimal DueCash { get; init; }
    public decimal DueOther { get; init; }
    public decimal CashIn { get; init; }
    public decimal CashOut { get; init; }

    /// <summary>
    /// Detailed shift entries for the report. Empty by default.
    /// </summary>
    public IReadOnlyList<PosShiftLine> Entries { get; init; } = Array.Empty<PosShiftLine>();
}
