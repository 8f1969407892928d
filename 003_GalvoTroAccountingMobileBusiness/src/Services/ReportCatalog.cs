/*
 * Builds a fixed list of report definitions when constructed, each pairing display metadata with a
 * loader delegate that takes a date range and returns a ReportResult holding a JsonElement. Four
 * local builders fill the list: Partial for statements that need a picked party, ledger or bank
 * account; R for typed report-service calls; Raw for plain report-center GET routes; and Bi for
 * intelligence endpoints. Every loader turns its response into a ReportResult through Ok or Fail,
 * with One for single-object responses and Paged for paged lists. Callers read All in insertion
 * order or look a definition up by key with Find.
 */
using System.Text.Json;

using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Model.DTOs.Intelligence;
using GalvoTro.Accounting.Model.DTOs.Reports;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Every report the mobile app offers, as data: adding a report is one line here.
/// </summary>
public sealed class ReportCatalog
{
    /// <summary>
    /// Filled only by the constructor. Entries keep the order of the Add calls, and duplicate keys
    /// are not rejected.
    /// </summary>
    private readonly List<ReportDef> _all = new();

    /// <summary>
    /// Exposes the same list instance as read-only, so callers see every definition in the order it
    /// was added.
    /// </summary>
    public IReadOnlyList<ReportDef> All => _all;

    /// <summary>
    /// Matching ignores case, so "Trial-Balance" finds "trial-balance". The first match wins if
    /// keys repeat, and an unknown key returns null. BI keys carry the "bi-" prefix, so
    /// Find("profitability") returns null while Find("bi-profitability") succeeds.
    /// </summary>
    public ReportDef? Find(string key) => _all.FirstOrDefault(r => r.Key.Equals(key, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Each Group string passed in the constructor appears here with identical spelling, including
    /// the "BI · " prefixes. A definition given a new group name would not match any entry here
    /// unless that name is added.
    /// </summary>
    public static readonly string[] Groups =
    {
        "Statements & books", "Financial statements", "Receivables & payables",
        "Registers", "Stock", "GST & tax",
        "BI · Overview", "BI · Sales", "BI · Purchases", "BI · Inventory", "BI · Finance & cash",
    };

    /// <summary>
    /// The three services are only captured by the loader closures. No request is sent until a
    /// definition's Load or LoadFor delegate is invoked.
    /// </summary>
    public ReportCatalog(IReportsHttpService rp, IIntelligenceHttpService intel, IApiClient api)
    {
        // ── Per-lookup ledgers ──────────────────────────────────────────────
        void Partial(string key, string title, string icon, LookupKind pick, string desc,
            Func<DateRange, int, Task<ReportResult>> load)
            => _all.Add(new ReportDef { Key = key, Title = title, Group = "Statements & books", Icon = icon, Description = desc, Pick = pick, LoadFor = load,
                Load = _ => Task.FromResult(Fail("Choose one first.")) });

        // For these four statements Load always fails with "Choose one first." The real data comes
        // from LoadFor, which receives the date range and the id of the item picked through the
        // lookup named by Pick. Each request asks for page 1 with up to 500 rows.
        Partial("customer-statement", "Customer Statement", "users", LookupKind.Customer, "Bills, receipts and balance of one customer",
            async (d, id) => One(await rp.GetPartyStatementAsync(new PartyStatementFilter { PartyType = "Customer", PartyId = id, FromDate = d.From, ToDate = d.To, Page = 1, PageSize = 500 })));
        Partial("vendor-statement", "Vendor Statement", "truck", LookupKind.Vendor, "Bills, payments and balance of one vendor",
            async (d, id) => One(await rp.GetPartyStatementAsync(new PartyStatementFilter { PartyType = "Vendor", PartyId = id, FromDate = d.From, ToDate = d.To, Page = 1, PageSize = 500 })));
        Partial("ledger-statement", "Ledger Statement", "book", LookupKind.Ledger, "Every entry in one ledger",
            async (d, id) => One(await rp.GetLedgerStatementAsync(new LedgerStatementFilter { LedgerAccountId = id, FromDate = d.From, ToDate = d.To, Page = 1, PageSize = 500 })));
        Partial("bank-book", "Bank Book", "bank", LookupKind.BankAccount, "Money in and out of one bank account",
            async (d, id) => One(await rp.GetBankBookAsync(id, new ReportFilter { FromDate = d.From, ToDate = d.To, Page = 1, PageSize = 500 })));

        // ── Register-wide reports ───────────────────────────────────────────
        void R(string key, string title, string group, string icon, Func<DateRange, Task<ReportResult>> load, string? desc = null, bool asOf = false)
            => _all.Add(new ReportDef { Key = key, Title = title, Group = group, Icon = icon, Load = load, Description = desc, AsOfOnly = asOf });

        // One is used where the service returns a single statement object. Paged is used where it
        // returns a paged list, and that list is wrapped together with its total count.
        R("trial-balance", "Trial Balance", "Financial statements", "layers", async d => One(await rp.GetTrialBalanceAsync(d.From, d.To)), "Opening, period and closing balances");
        R("profit-loss", "Profit & Loss", "Financial statements", "trending-up", async d => One(await rp.GetProfitAndLossAsync(d.From, d.To)), "Income vs expenses");
        // Marked AsOfOnly because the call passes only d.To, so the From date of the range has no
        // effect on this report.
        R("balance-sheet", "Balance Sheet", "Financial statements", "pie", async d => One(await rp.GetBalanceSheetAsync(d.To)), "Assets, liabilities and equity", asOf: true);
        R("cash-book", "Cash Book", "Financial statements", "wallet", async d => One(await rp.GetCashBookAsync(F(d))), "Cash movements");

        // F fixes page 1 and a page size of 100, so these outstanding lists return at most the
        // first 100 rows. The total count still reflects every match on the server.
        R("receivable", "Receivables (Outstanding)", "Receivables & payables", "trending-down", async d => Paged(await rp.GetReceivableOutstandingAsync(F(d))), "Who owes you, with ageing");
        R("payable", "Payables (Outstanding)", "Receivables & payables", "trending-up", async d => Paged(await rp.GetPayableOutstandingAsync(F(d))), "What you owe, with ageing");

        R("sales-register", "Sales Register", "Registers", "file-text", async d => Paged(await rp.GetSalesRegisterAsync(F(d))));
        R("purchase-register", "Purchase Register", "Registers", "cart", async d => Paged(await rp.GetPurchaseRegisterAsync(F(d))));
        R("sales-summary", "Sales Summary", "Registers", "bar-chart", async d => Paged(await rp.GetSalesSummaryAsync(F(d))));
        R("sales-by-customer", "Sales by Customer", "Registers", "users", async d => Paged(await rp.GetSalesByCustomerAsync(F(d))));
        R("purchase-summary", "Purchase Summary", "Registers", "bar-chart", async d => Paged(await rp.GetPurchaseSummaryAsync(F(d))));
        R("purchase-by-vendor", "Purchases by Vendor", "Registers", "truck", async d => Paged(await rp.GetPurchaseByVendorAsync(F(d))));
        R("voucher-journal", "Voucher Journal", "Registers", "book", async d => Paged(await rp.GetVoucherJournalAsync(F(d))));

        R("live-stock", "Live Stock", "Stock", "package", async d => Paged(await rp.GetLiveStockAsync(F(d))));
        R("stock-summary", "Stock Summary", "Stock", "layers", async d => Paged(await rp.GetStockSummaryAsync(F(d))));
        R("stock-movements", "Stock Movements", "Stock", "repeat", async d => Paged(await rp.GetStockMovementsAsync(F(d))));
        R("stock-alerts", "Stock Alerts", "Stock", "alert", async d => Paged(await rp.GetStockAlertsAsync(F(d))));
        R("out-of-stock", "Out of Stock", "Stock", "x-circle", async d => Paged(await rp.GetOutOfStockAsync(F(d))));

        // The GST returns take the two dates directly rather than a ReportFilter, so no paging
        // applies here.
        R("gstr1", "GSTR-1", "GST & tax", "percent", async d => One(await rp.GetGstr1Async(d.From, d.To)), "Outward supplies");
        R("gstr3b", "GSTR-3B", "GST & tax", "percent", async d => One(await rp.GetGstr3bAsync(d.From, d.To)), "Summary return");
        R("tax-summary", "Tax Summary", "GST & tax", "percent", async d => Paged(await rp.GetTaxSummaryAsync(F(d))));
        R("itc-register", "ITC Register", "GST & tax", "percent", async d => Paged(await rp.GetItcRegisterAsync(F(d))));
        R("rcm-register", "RCM Register", "GST & tax", "percent", async d => Paged(await rp.GetRcmRegisterAsync(F(d))));

        // ── Reports read straight from the report-center API. ──
        void Raw(string route, string title, string group, string icon, string? desc = null)
            => R(route, title, group, icon, async d =>
            {
                // The route serves both as the definition's key and as the URL segment.
                // FormattableString.Invariant renders the dates as four-digit year, month and day
                // regardless of the device culture. Each request asks for the first 200 rows.
                var r = await api.GetAsync<JsonElement>(FormattableString.Invariant($"api/report-center/{route}?from={d.From:yyyy-MM-dd}&to={d.To:yyyy-MM-dd}&page=1&pageSize=200"));
                // Success alone is not enough: the payload must be a JSON object. An array, null
                // or any other kind falls through to Fail, which carries the message J.Error
                // extracts from the response.
                return r.Success && r.Data.ValueKind == JsonValueKind.Object ? Ok(r.Data) : Fail(J.Error(r));
            }, desc);

        Raw("day-book", "Day Book", "Statements & books", "book", "Every entry, day by day");
        Raw("cheque-register", "Cheque Register", "Statements & books", "card");
        Raw("bank-unmatched", "Unmatched Bank Entries", "Statements & books", "alert");
        Raw("entry-register", "Expense & Income Register", "Registers", "file-text");
        Raw("group-summary", "Group Summary", "Financial statements", "layers");
        Raw("cash-flow-statement", "Cash Flow Statement", "Financial statements", "activity");
        Raw("cost-centre", "Cost Centre Report", "Financial statements", "target");
        Raw("gateway-settlement", "Gateway Settlement", "Registers", "card");
        Raw("hsn-summary", "HSN Summary", "GST & tax", "percent");
        Raw("tds-register", "TDS Register", "GST & tax", "percent");
        Raw("gstr2b-reconciliation", "GSTR-2B Reconciliation", "GST & tax", "check-circle");
        Raw("batch-expiry", "Batch Expiry", "Stock", "clock");

        // ── Business Intelligence ───────────────────────────────────────────
        void Bi(string route, string title, string group, string icon, string? desc = null)
        {
            // The key gets a "bi-" prefix so it cannot collide with a Raw or R key that uses the
            // same route. When no desc is given, the description falls back to the question
            // BiReportCatalog lists for the route, and stays null if that route is not found.
            _all.Add(new ReportDef
            {
                Key = "bi-" + route, Title = title, Group = group, Icon = icon,
                Description = desc ?? BiReportCatalog.Find(route)?.Question, IsBi = true,
                Load = async d =>
                {
                    // Every BI report asks for a comparison with the previous period and a page
                    // size of 50. The typed payload is re-serialised into a JsonElement by J.ToEl,
                    // so the result has the same shape as the other report kinds.
                    var r = await intel.GetReportAsync<JsonElement>(route, new IntelligenceFilter { From = d.From, To = d.To, CompareToPrevious = true, PageSize = 50 });
                    return r.Success && r.Data is not null ? Ok(J.ToEl(r.Data)) : Fail(J.Error(r));
                },
            });
        }

        // Added directly rather than through Bi because it uses a dedicated dashboard call, not
        // the generic route-based report call. Its filter sets no PageSize.
        _all.Add(new ReportDef
        {
            Key = "bi-executive-dashboard", Title = "Executive Dashboard", Group = "BI · Overview", Icon = "activity", IsBi = true,
            Description = BiReportCatalog.Find("executive-dashboard")?.Question,
            Load = async d =>
            {
                var r = await intel.GetExecutiveDashboardAsync(new IntelligenceFilter { From = d.From, To = d.To, CompareToPrevious = true });
                return r.Success && r.Data is not null ? Ok(J.ToEl(r.Data)) : Fail(J.Error(r));
            },
        });

        Bi("profitability", "Profitability", "BI · Sales", "trending-up", "Margin by product, customer and category");
        Bi("sales-trend", "Sales Trend", "BI · Sales", "activity");
        Bi("customer-pareto", "Customer Pareto (80/20)", "BI · Sales", "users");
        Bi("product-mix", "Product Mix", "BI · Sales", "pie");
        Bi("discount-analysis", "Discount Analysis", "BI · Sales", "percent");
        Bi("price-realization", "Price Realisation", "BI · Sales", "tag");
        Bi("sales-returns", "Sales Returns", "BI · Sales", "repeat");
        Bi("customer-ltv", "Customer Lifetime Value", "BI · Sales", "users");
        Bi("profit-bridge", "Profit Bridge", "BI · Sales", "bar-chart");
        Bi("cohort-retention", "Cohort Retention", "BI · Sales", "users");
        Bi("seasonality", "Seasonality", "BI · Sales", "calendar");
        Bi("rfm", "RFM Segmentation", "BI · Sales", "target");
        Bi("retention", "Customer Retention", "BI · Sales", "users");
        Bi("order-conversion", "Order Conversion", "BI · Sales", "check-circle");
        Bi("cross-sell", "Cross-sell", "BI · Sales", "layers");
        Bi("salesperson-performance", "Salesperson Performance", "BI · Sales", "user");
        Bi("target-vs-actual", "Target vs Actual", "BI · Sales", "target");
        Bi("sales-forecast", "Sales Forecast", "BI · Sales", "trending-up");
        Bi("what-if", "What-if Scenarios", "BI · Sales", "zap");
        Bi("growth-opportunities", "Growth Opportunities", "BI · Sales", "trending-up");

        Bi("spend-analysis", "Spend Analysis", "BI · Purchases", "cart");
        Bi("vendor-concentration", "Vendor Concentration", "BI · Purchases", "truck");
        Bi("price-variance", "Purchase Price Variance", "BI · Purchases", "activity");
        Bi("vendor-discounts", "Vendor Discounts", "BI · Purchases", "percent");
        Bi("vendor-lead-time", "Vendor Lead Time", "BI · Purchases", "clock");

        Bi("stock-valuation", "Stock Valuation", "BI · Inventory", "package");
        Bi("stock-ageing", "Stock Ageing", "BI · Inventory", "clock");
        Bi("stock-movement", "Stock Movement", "BI · Inventory", "repeat");
        Bi("abc-xyz", "ABC-XYZ Analysis", "BI · Inventory", "layers");
        Bi("reorder-suggestion", "Reorder Suggestions", "BI · Inventory", "alert");
        Bi("inventory-turnover", "Inventory Turnover", "BI · Inventory", "refresh");
        Bi("stockout-risk", "Stock-out Risk", "BI · Inventory", "alert");

        Bi("cash-forecast", "Cash Forecast", "BI · Finance & cash", "wallet");
        Bi("working-capital", "Working Capital", "BI · Finance & cash", "briefcase");
        Bi("collection-efficiency", "Collection Efficiency", "BI · Finance & cash", "dollar");
        Bi("credit-utilisation", "Credit Utilisation", "BI · Finance & cash", "card");
        Bi("finance-position", "Finance Position", "BI · Finance & cash", "bank");
        Bi("fund-flow", "Fund Flow", "BI · Finance & cash", "repeat");
        Bi("budget-vs-actual", "Budget vs Actual", "BI · Finance & cash", "target");
    }

    /// <summary>
    /// A null, empty or whitespace-only message is replaced with a generic text, so a failure
    /// always carries something to show. The data is default(JsonElement), whose ValueKind is
    /// Undefined.
    /// </summary>
    private static ReportResult Fail(string m) => new(false, string.IsNullOrWhiteSpace(m) ? "Could not load the report." : m, default);
    /// <summary>
    /// On success the message is null and the element holds the payload.
    /// </summary>
    private static ReportResult Ok(JsonElement e) => new(true, null, e);
    /// <summary>
    /// The result becomes an object {totalCount, data}, where totalCount is the server's full count and data
    /// holds at most the one page requested by F. For example, 340 matches give totalCount 340 and 100
    /// rows.
    /// </summary>
    private static ReportResult Paged<T>(PagedResult<T> r) => r.Success
        ? Ok(J.ToEl(new { totalCount = r.TotalCount, data = r.Data })) : Fail(r.Message);
    /// <summary>
    /// A response that reports success but has null Data still counts as a failure. Fail then
    /// receives whatever message J.Error extracts.
    /// </summary>
    private static ReportResult One<T>(ApiResult<T> r)
        => r.Success && r.Data is not null ? Ok(J.ToEl(r.Data)) : Fail(J.Error(r));
    /// <summary>
    /// Every register-wide typed report uses this filter, so paged results always come from page 1
    /// with at most 100 rows.
    /// </summary>
    private static ReportFilter F(DateRange d) => new() { FromDate = d.From, ToDate = d.To, Page = 1, PageSize = 100 };
}
