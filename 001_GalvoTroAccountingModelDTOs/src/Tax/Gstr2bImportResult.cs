namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// File-level summary of a GSTR-2B JSON import — one book-year + filer-GSTIN + return-period
/// snapshot, replacing any earlier import for the same statement. Mirrors
/// <see cref="Gstr2bImportItem"/> for history, and <see cref="GstAuditResult"/> for the
/// headline totals.
/// </summary>
public sealed record Gstr2bImportResult
{
    /// <summary>The persisted <c>gstr2b_imports</c> row Id (0 if nothing was stored, e.g. preview).</summary>
    public int ImportId { get; init; }

    /// <summary>Return period as printed in the file, normalised <c>MMYYYY</c>.</summary>
    public string ReturnPeriod { get; init; } = string.Empty;

    /// <summary>
    /// Counted apart here, whereas the history row's InvoiceCount adds both, e.g. 40 invoices and 3
    /// notes show as 43.
    /// </summary>
    public int Invoices { get; init; }
    public int CreditDebitNotes { get; init; }

    public decimal Taxable { get; init; }
    /// <summary>
    /// ItcAvailable counts only items the filer marked Y, so it need not equal this total.
    /// </summary>
    public decimal Tax { get; init; }
    /// <summary>Sum of the IGST+CGST+SGST+CESS buckets for items the filer marked Y.</summary>
    public decimal ItcAvailable { get; init; }

    /// <summary>True when a prior import for the same book-year + filer + period was replaced.</summary>
    public bool ReplacedExisting { get; init; }

    /// <summary>Filer GSTIN looks off (12-state code, filer state ≠ company state, 15th-char not Z, etc.).</summary>
    public List<string> Warnings { get; init; } = new();
}
