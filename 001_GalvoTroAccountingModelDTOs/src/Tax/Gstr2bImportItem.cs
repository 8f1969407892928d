namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// One GSTR-2B JSON import, summarised for history — one row per upload now, not one row
/// per GSTIN. Denormalised so the list never joins tables.
/// </summary>
public sealed record Gstr2bImportItem
{
    /// <summary>
    /// Id of the stored gstr2b_imports row, the value the import result reports as ImportId.
    /// </summary>
    public int Id { get; init; }

    /// <summary>Return period as printed in the file, normalised to <c>MMYYYY</c>.</summary>
    public string ReturnPeriod { get; init; }

    /// <summary>First day of the return period, derived from <see cref="ReturnPeriod"/> — drives the Year/Quarter/Month filter.</summary>
    public DateOnly PeriodStart { get; init; }

    /// <summary>The filer's GSTIN (the data's holder), validated against the master.</summary>
    public string Gstin { get; init; }

    public string FileName { get; init; }

    /// <summary>Count of B2B invoices plus credit/debit notes in the file.</summary>
    public int InvoiceCount { get; init; }

    public decimal TotalTaxable { get; init; }
    public decimal TotalTax { get; init; }

    /// <summary>Sum of the IGST+CGST+SGST+CESS buckets for items the filer marked Y.</summary>
    public decimal ItcAvailable { get; init; }

    public DateTime ImportedOn { get; init; }
    public string? ImportedBy { get; init; }
}
