namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// ---------------------------------------------------------------------------
// Compliance & Risk Radar / Customer Lifetime Value.
//
// Rows for reconciling an imported GSTR-2B against the books and for
// per-customer lifetime value and churn risk.
// ---------------------------------------------------------------------------

/// <summary>
/// One line of the GSTR-2B ↔ books reconciliation.
/// </summary>
public sealed record Gstr2bReconRow
{
    /// <summary>Where the row comes from (GSTR-2B or the books).</summary>
    public string Source { get; init; }

    /// <summary>GSTIN of the supplier.</summary>
    public string SupplierGstin { get; init; }

    /// <summary>Supplier trade name.</summary>
    public string Supplier { get; init; }

    /// <summary>Supplier invoice number.</summary>
    public string InvoiceNo { get; init; }

    /// <summary>Supplier invoice date.</summary>
    public DateOnly? InvoiceDate { get; init; }

    /// <summary>Document type.</summary>
    public string DocType { get; init; }

    /// <summary>Taxable value as filed in GSTR-2B.</summary>
    public decimal Taxable2b { get; init; }

    /// <summary>Total tax as filed in GSTR-2B.</summary>
    public decimal Tax2b { get; init; }

    /// <summary>Taxable value per the books.</summary>
    public decimal TaxableBooks { get; init; }

    /// <summary>Total tax per the books.</summary>
    public decimal TaxBooks { get; init; }

    /// <summary>Difference between the GSTR-2B tax and the books tax.</summary>
    public decimal TaxDifference { get; init; }

    /// <summary>ITC availability per the portal.</summary>
    public string Itc2b { get; init; }

    /// <summary>ITC the books claim on this invoice.</summary>
    public decimal ItcClaimed { get; init; }

    /// <summary>Reconciliation status.</summary>
    public string Status { get; init; }

    /// <summary>Human-readable reason for the status.</summary>
    public string Note { get; init; }

    /// <summary>Matching invoice number in the books, if any.</summary>
    public string? BooksInvoiceNo { get; init; }

    /// <summary>Matching purchase invoice id, if any.</summary>
    public int? PurchaseInvoiceId { get; init; }
}

/// <summary>
/// Lifetime-value and churn prediction for one customer.
/// </summary>
public sealed record CustomerLtvRow
{
    /// <summary>Customer master id.</summary>
    public int CustomerId { get; init; }

    /// <summary>Customer name.</summary>
    public string Customer { get; init; }

    /// <summary>Date of the first invoice.</summary>
    public DateOnly FirstInvoice { get; init; }

    /// <summary>Date of the most recent invoice.</summary>
    public DateOnly LastInvoice { get; init; }

    /// <summary>Number of invoices.</summary>
    public int Orders { get; init; }

    /// <summary>Total revenue across all invoices.</summary>
    public decimal Revenue { get; init; }

    /// <summary>Total gross profit.</summary>
    public decimal GrossProfit { get; init; }

    /// <summary>Gross margin percentage.</summary>
    public decimal MarginPct { get; init; }

    /// <summary>Revenue per invoice.</summary>
    public decimal AvgOrderValue { get; init; }

    /// <summary>Average days between consecutive sales, if known.</summary>
    public decimal? AvgIntervalDays { get; init; }

    /// <summary>Days elapsed since the last invoice.</summary>
    public int DaysSinceLast { get; init; }

    /// <summary>Projected next purchase date, if known.</summary>
    public DateOnly? ExpectedNext { get; init; }

    /// <summary>Churn risk band.</summary>
    public string ChurnRisk { get; init; }

    /// <summary>Churn likelihood score.</summary>
    public int ChurnScore { get; init; }

    /// <summary>Year-horizon value estimate.</summary>
    public decimal AnnualValue { get; init; }

    /// <summary>Value at risk from this customer.</summary>
    public decimal ValueAtRisk { get; init; }

    /// <summary>Value tier.</summary>
    public string Tier { get; init; }

    /// <summary>Recommended action for the account.</summary>
    public string Action { get; init; }
}
