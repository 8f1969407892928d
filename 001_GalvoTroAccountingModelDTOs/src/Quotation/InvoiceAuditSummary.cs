/*
 * Holds the result of an invoice audit: overall counts and uplift total, a per-vendor risk list,
 * recent audit items and a monthly uplift trend. These are mutable classes, and their list
 * properties start as empty lists, so callers can add items without null checks.
 */
namespace GalvoTro.Accounting.Model.DTOs.Quotation;

public sealed class VendorRiskItem
{
    public int      VendorId     { get; set; }
    public string   VendorName   { get; set; } = null!;
    public int      Bills        { get; set; }
    public int      FlaggedBills { get; set; }
    public decimal  UpliftAmount { get; set; }
    public decimal  SpendAmount  { get; set; }
    public int      RiskScore    { get; set; }
    /// <summary>
    /// Defaults to "Low" while RiskScore defaults to 0, and nothing here keeps the two consistent.
    /// </summary>
    public string   RiskLevel    { get; set; } = "Low";
}

public sealed class InvoiceAuditSummary
{
    public int                       BillsChecked  { get; set; }
    public int                       BillsFlagged  { get; set; }
    public decimal                   UpliftAmount  { get; set; }
    public int                       OpenReviews   { get; set; }
    public List<VendorRiskItem>      Vendors       { get; set; } = [];
    public List<InvoiceAuditListItem> Recent       { get; set; } = [];
    public List<MonthUplift>         Trend         { get; set; } = [];
}

public sealed class MonthUplift
{
    public decimal  UpliftAmount { get; set; }
    public int      FlaggedBills { get; set; }
    /// <summary>
    /// Month is a free-form label that starts as an empty string.
    /// </summary>
    public string   Month        { get; set; } = string.Empty;
}
