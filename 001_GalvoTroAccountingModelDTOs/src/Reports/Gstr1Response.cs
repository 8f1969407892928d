/*
 * Immutable record for one GSTR-1 report: a date span, one item list per supply section, a
 * nil/exempt summary and three totals. Each list and the summary default to empty, not null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>GSTR-1 outward supply report.</summary>
public sealed record Gstr1Response
{
    public DateOnly FromDate { get; init; }

    public DateOnly ToDate { get; init; }

    public List<Gstr1B2BItem> B2B { get; init; } = [];

    public List<Gstr1B2CLItem> B2CLarge { get; init; } = [];

    public List<Gstr1B2CSItem> B2CSmall { get; init; } = [];

    public List<Gstr1ExportItem> ExportsAndSez { get; init; } = [];

    public List<Gstr1CdnItem> CreditDebitNotes { get; init; } = [];

    public List<Gstr1HsnItem> HsnSummary { get; init; } = [];

    public Gstr1NilExemptSummary NilExempt { get; init; } = new();

    /// <summary>Summary totals.</summary>
    public decimal TotalTaxableValue { get; init; }

    /// <summary>
    /// These totals are stored values, not computed from the lists, so whoever builds the record
    /// must keep them consistent with the lists.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }
    public decimal TotalInvoiceValue { get; init; }
}
