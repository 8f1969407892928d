namespace GalvoTro.Accounting.Model.DTOs.Quotation;

/// <summary>
/// A suspected rate variance on one purchase invoice line, for the audit
/// screen.
/// </summary>
public sealed class AuditFlagDto
{
    public int Id { get; set; }

    /// <summary>
    /// Nullable, so a flag need not point at a single invoice line.
    /// </summary>
    public int? PurchaseInvoiceLineId { get; set; }

    public int? ProductId { get; set; }

    /// <summary>
    /// The product is named here so the audit screen can show which line
    /// is in question without fetching the whole invoice.
    /// </summary>
    public string? ProductName { get; set; }

    /// <summary>The rule that fired.</summary>
    public string RuleCode { get; set; } = string.Empty;

    /// <summary>What the billed rate was checked against.</summary>
    public string? BaselineSource { get; set; }

    /// <summary>The expected rate.</summary>
    public decimal? ExpectedRate { get; set; }

    /// <summary>
    /// ActualRate, Quantity and ExpectedRate may all be null. ImpactAmount stays non-nullable and
    /// defaults to 0.
    /// </summary>
    public decimal? ActualRate { get; set; }

    public decimal? Quantity { get; set; }

    /// <summary>What the variance is worth on the line.</summary>
    public decimal ImpactAmount { get; set; }

    /// <summary>
    /// Medium when the producer sets none.
    /// </summary>
    public string Severity { get; set; } = "Medium";

    /// <summary>The short note shown against the flag.</summary>
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// The audit on one purchase invoice, with its flags and review.
/// </summary>
public sealed class InvoiceAuditResponse
{
    public int Id { get; set; }

    public int PurchaseInvoiceId { get; set; }

    public string? InvoiceNo { get; set; }

    public string? VendorInvoiceNo { get; set; }

    public DateOnly? InvoiceDate { get; set; }

    public int VendorId { get; set; }

    public string? VendorName { get; set; }

    /// <summary>The invoice total the audit ran against.</summary>
    public decimal InvoiceTotal { get; set; }

    public DateTime RunOn { get; set; }

    /// <summary>How many lines the audit checked.</summary>
    public int TotalLines { get; set; }

    /// <summary>How many of those lines carry a flag.</summary>
    public int FlaggedLines { get; set; }

    /// <summary>
    /// Counts flags, not lines, so it may differ from FlaggedLines.
    /// </summary>
    public int FlagCount { get; set; }

    /// <summary>The total value at risk.</summary>
    public decimal UpliftAmount { get; set; }

    /// <summary>
    /// None and Open are the defaults for an audit built without these set.
    /// </summary>
    public string RiskLevel { get; set; } = "None";

    public string ReviewStatus { get; set; } = "Open";

    public string? ReviewNote { get; set; }

    public string? ReviewedBy { get; set; }

    /// <summary>
    /// Nullable alongside ReviewedBy, for an audit not yet reviewed.
    /// </summary>
    public DateTime? ReviewedOn { get; set; }

    public List<AuditFlagDto> Flags { get; set; } = [];
}

/// <summary>
/// One audited bill as the procurement audit register lists it.
/// </summary>
public sealed class InvoiceAuditListItem
{
    public int Id { get; set; }

    public int PurchaseInvoiceId { get; set; }

    public string? InvoiceNo { get; set; }

    public DateOnly? InvoiceDate { get; set; }

    public string? VendorName { get; set; }

    public decimal InvoiceTotal { get; set; }

    public int FlagCount { get; set; }

    public decimal UpliftAmount { get; set; }

    public string RiskLevel { get; set; } = "None";

    public string ReviewStatus { get; set; } = "Open";
}

/// <summary>
/// The auditor's decision on a flagged invoice, with the note recording why.
/// </summary>
public sealed class ReviewAuditRequest
{
    /// <summary>Accepted by default.</summary>
    public string ReviewStatus { get; set; } = "Accepted";

    /// <summary>
    /// ReviewStatus defaults to Accepted. A request carrying only a note therefore records an
    /// acceptance.
    /// </summary>
    public string? Note { get; set; }
}
