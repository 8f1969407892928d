namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// How many rows the company already holds in each area that setup imports fill.
/// </summary>
public sealed class CompanySetupStatus
{
    public int CompanyId { get; set; }
    public int? FinancialYearId { get; set; }
    public int AccountGroups { get; set; }
    public int Ledgers { get; set; }
    public int Customers { get; set; }
    public int Vendors { get; set; }
    public int Products { get; set; }
    public int LedgerOpeningBalances { get; set; }
    public int SalesOpeningBills { get; set; }
    public int PurchaseOpeningBills { get; set; }
}
