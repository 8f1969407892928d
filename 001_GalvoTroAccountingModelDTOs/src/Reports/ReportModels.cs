namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Sales summary report row.
/// </summary>
public sealed record SalesSummaryReportItem
{
    /// <summary>
    /// Gets identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets document type.
    /// </summary>
    public string DocumentType { get; init; } = null!;

    /// <summary>
    /// Gets document no.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    /// <summary>
    /// Gets document date.
    /// </summary>
    public DateOnly DocumentDate { get; init; }

    /// <summary>
    /// Gets customer name.
    /// </summary>
    public string CustomerName { get; init; } = null!;

    /// <summary>
    /// Gets taxable amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets tax amount.
    /// </summary>
    public decimal TaxAmount { get; init; }

    /// <summary>
    /// Gets grand total.
    /// </summary>
    public decimal GrandTotal { get; init; }

    /// <summary>
    /// Gets document status.
    /// </summary>
    public string DocumentStatus { get; init; } = null!;
}

/// <summary>
/// Sales grouped by customer report row.
/// </summary>
public sealed record SalesByCustomerReportItem
{
    /// <summary>
    /// Gets customer id.
    /// </summary>
    public int CustomerId { get; init; }

    /// <summary>
    /// Gets customer name.
    /// </summary>
    public string CustomerName { get; init; } = null!;

    /// <summary>
    /// Gets invoice count.
    /// </summary>
    public int InvoiceCount { get; init; }

    /// <summary>
    /// Gets taxable amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets tax amount.
    /// </summary>
    public decimal TaxAmount { get; init; }

    /// <summary>
    /// Gets grand total.
    /// </summary>
    public decimal GrandTotal { get; init; }
}

/// <summary>
/// Purchase summary report row.
/// </summary>
public sealed record PurchaseSummaryReportItem
{
    /// <summary>
    /// Gets identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets document type.
    /// </summary>
    public string DocumentType { get; init; } = null!;

    /// <summary>
    /// Gets document no.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    /// <summary>
    /// Gets document date.
    /// </summary>
    public DateOnly DocumentDate { get; init; }

    /// <summary>
    /// Gets vendor name.
    /// </summary>
    public string VendorName { get; init; } = null!;

    /// <summary>
    /// Gets taxable amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets tax amount.
    /// </summary>
    public decimal TaxAmount { get; init; }

    /// <summary>
    /// Gets grand total.
    /// </summary>
    public decimal GrandTotal { get; init; }

    /// <summary>
    /// Gets document status.
    /// </summary>
    public string DocumentStatus { get; init; } = null!;
}

/// <summary>
/// Purchase grouped by vendor report row.
/// </summary>
public sealed record PurchaseByVendorReportItem
{
    /// <summary>
    /// Gets vendor id.
    /// </summary>
    public int VendorId { get; init; }

    /// <summary>
    /// Gets vendor name.
    /// </summary>
    public string VendorName { get; init; } = null!;

    /// <summary>
    /// Gets invoice count.
    /// </summary>
    public int InvoiceCount { get; init; }

    /// <summary>
    /// Gets taxable amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets tax amount.
    /// </summary>
    public decimal TaxAmount { get; init; }

    /// <summary>
    /// Gets grand total.
    /// </summary>
    public decimal GrandTotal { get; init; }
}
