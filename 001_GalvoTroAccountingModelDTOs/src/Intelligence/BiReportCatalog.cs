/*
 * Describes a fixed list of reports, each with a key, group, title, question, reading hint and the
 * uploaded data it needs. Small builder members produce the recurring needs, so each entry only
 * adds extra columns or flips Required, and R assembles the report. A case-insensitive lookup
 * built once from the list serves Find, which reduces a key or URL path to its last segment.
 * Missing pairs each need with the table chosen by TableOf (Account when the columns mention
 * LedgerName, Business otherwise) and checks its kinds against the caller's set of (table, kind)
 * pairs.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Holds no state beyond the report list and its lookup, both fixed once the type is initialised;
/// callers only read them.
/// </summary>
public static class BiReportCatalog
{
    /// <summary>
    /// Base columns shared by sales needs: Sales appends extras after it and Returns uses it
    /// unchanged, so a column added here shows up in every report that uses either.
    /// </summary>
    private const string SaleColumns = "DocNo, DocDate, ItemName, Qty, TaxableAmount";

    /// <summary>
    /// An empty extra gives the base columns alone; otherwise extras are joined with a comma and a
    /// space, so Sales(extra: "Rate") lists "DocNo, DocDate, ItemName, Qty, TaxableAmount, Rate".
    /// Required defaults to true, unlike Cost.
    /// </summary>
    private static BiReportNeed Sales(string extra = "", bool required = true)
        => new("Sales bills", "SALE", extra.Length == 0 ? SaleColumns : SaleColumns + ", " + extra, required);

    /// <summary>
    /// Expression-bodied, so each access builds a new need. It names two kinds, and under Missing
    /// either one having rows is enough. It is optional in every report that uses it.
    /// </summary>
    private static BiReportNeed Returns
        => new("Sales returns and credit notes", "SALE_RETURN,SALE_CREDIT_NOTE", SaleColumns, false);

    /// <summary>
    /// Optional by default; its column text also names CostRate on the sale as another source of
    /// cost. Profitability, product-mix, profit-bridge, inventory-turnover and what-if pass true.
    /// </summary>
    private static BiReportNeed Cost(bool required = false) =>
        new("Cost of goods sold", "PURCHASE,OPENING_STOCK", "ItemName, Qty, TaxableAmount, or CostRate on the sale", required);

    /// <summary>
    /// Always built as required; the executive dashboard and budget-vs-actual copy it with a
    /// with-expression to make it optional. Extra columns go at the end, after TaxableAmount.
    /// </summary>
    private static BiReportNeed Purchases(string extra = "")
        => new("Purchase bills", "PURCHASE", extra.Length == 0
            ? "DocNo, DocDate, PartyName, ItemName, Qty, TaxableAmount"
            : "DocNo, DocDate, PartyName, ItemName, Qty, TaxableAmount, " + extra, true);

    /// <summary>
    /// Required as built; working-capital copies it with Required set to false. Its kinds cover
    /// opening stock and inward and outward movements, while stock-valuation adds SALE rows as a
    /// separate need.
    /// </summary>
    private static BiReportNeed Stock
        => new("Stock: opening stock and every movement", "OPENING_STOCK,PURCHASE,STOCK_IN,STOCK_OUT,GOODS_RECEIPT", "DocDate, ItemName, Qty, Warehouse, CostRate or TaxableAmount", true);

    /// <summary>
    /// Receivable dues read from SALE rows. The column list has no LedgerName, so TableOf places it
    /// in the Business table. Finance-position copies it as optional.
    /// </summary>
    private static BiReportNeed Dues
        => new("Dues on bills", "SALE", "DueDate, BalanceAmount, PartyName", true);

    /// <summary>
    /// Payable counterpart of Dues, read from PURCHASE rows and always optional; cash-forecast and
    /// working-capital use it.
    /// </summary>
    private static BiReportNeed Payable
        => new("Dues on purchase bills", "PURCHASE", "DueDate, BalanceAmount, PartyName", false);

    /// <summary>
    /// Its columns name LedgerName, so TableOf puts this need in the Account table. Kinds such as
    /// SALE or PURCHASE are then checked against account rows, not business rows with the same
    /// kind.
    /// </summary>
    private static BiReportNeed Ledger(bool required = true)
        => new("Ledger entries", "OPENING,SALE,PURCHASE,RECEIPT,PAYMENT,JOURNAL,CONTRA",
            "VoucherDate, VoucherNo, LedgerName, LedgerGroup, Debit, Credit", required);

    /// <summary>
    /// Also names LedgerName, so it is looked up in the Account table even though its columns start
    /// with PartyName and BillNo. It is always optional.
    /// </summary>
    private static BiReportNeed Settlements
        => new("Receipts against bills", "RECEIPT", "PartyName, BillNo, Credit, LedgerName, LedgerGroup", false);

    /// <summary>
    /// Takes howToRead before the needs because a params array must be the last parameter, then
    /// passes it to the BiReportInfo constructor after the needs.
    /// </summary>
    private static BiReportInfo R(string key, string group, string title, string question, string howToRead,
        params BiReportNeed[] needs) => new(key, group, title, question, needs, howToRead);

    /// <summary>
    /// Keys are what Find matches against the last path segment, so a key containing '/' or '?'
    /// could never be found. Keys must also stay unique ignoring case, because ByKey is built from
    /// them.
    /// </summary>
    public static readonly IReadOnlyList<BiReportInfo> All =
    [
        // Overview
        R("executive-dashboard", "Overview", "Executive Dashboard", "How is the business doing this period?",
            "Compare each figure with the previous period and read the points under 'What needs attention'.",
            Sales(extra: "PartyName", required: true), Returns, Cost(), Purchases() with { Required = false },
            new BiReportNeed("Sales targets", "TARGET", "DocDate, TaxableAmount", false)),

        // Sales
        R("sales-trend", "Sales", "Sales Trend", "Are sales growing or falling?",
            "Net revenue is sales less returns, without tax.",
            Sales(required: true), Returns, Cost()),

        R("profitability", "Sales", "Profitability", "Which products, customers or areas earn the profit?",
            "Switch 'Group by' to see the same profit from different sides.",
            Sales(extra: "PartyName, Category, Brand, SalesPerson, State", required: true), Cost(required: true), Returns),

        R("product-mix", "Sales", "Product Mix", "Does what sells most also earn most?",
            "High share with low margin is where price or purchase cost needs work.",
            Sales(extra: "Category, Brand", required: true), Cost(required: true)),

        R("discount-analysis", "Sales", "Discount Analysis", "Where is discount leaking?",
            "Compare discount percent with margin for the same customer or item.",
            Sales(extra: "DiscountAmount, GrossAmount, PartyName, Category", required: true), Cost()),

        R("price-realization", "Sales", "Price Realisation", "At what prices was each item actually sold?",
            "Sales below the list or minimum price are listed first.",
            Sales(extra: "Rate", required: true), new BiReportNeed("List and minimum price", "ITEM_INFO", "ItemName, ListPrice, MinPrice, DocDate")),

        R("sales-returns", "Sales", "Sales Returns", "Which items and customers return the most?",
            "Return percent is returned value against sold value.",
            new BiReportNeed("Sales returns and credit notes", "SALE_RETURN,SALE_CREDIT_NOTE", "DocDate, ItemName, PartyName, Qty, TaxableAmount, ReturnReason", true),
            Sales(extra: "PartyName", required: true)),

        R("salesperson-performance", "Sales", "Salesperson Performance", "Who sells how much, and at what margin?",
            "Bills without a salesperson appear as unassigned.",
            Sales(extra: "SalesPerson", required: true), Cost()),

        R("target-vs-actual", "Sales", "Target vs Actual", "How far is each salesperson from the target?",
            "Targets can be uploaded or typed on the Sales Targets page.",
            new BiReportNeed("Sales targets", "TARGET", "DocDate, SalesPerson, TaxableAmount, TargetProfit", true),
            Sales(extra: "SalesPerson", required: true)),

        R("order-conversion", "Sales", "Order Conversion", "How many orders became bills, and how many are stuck?",
            "A bill counts against an order when it names the order in RefDocNo.",
            new BiReportNeed("Sales orders", "SALES_ORDER", "DocNo, DocDate, PartyName, ItemName, Qty, TaxableAmount", true),
            Sales(extra: "RefDocNo", required: true)),

        R("seasonality", "Sales", "Seasonality", "Which months and days sell what?",
            "Needs two years of sales to show a dependable pattern.",
            Sales(required: true)),

        R("profit-bridge", "Sales", "Profit Bridge", "Why did profit change from the last period?",
            "The steps show the effect of price, volume, cost and mix.",
            Sales(required: true), Cost(required: true)),

        // Customers
        R("customer-pareto", "Customers", "Customer Pareto", "Which few customers make most of the revenue?",
            "Class A customers make the first 80 percent.",
            Sales(extra: "PartyName", required: true), Returns, Cost()),

        R("rfm", "Customers", "RFM Segments", "Whom to reward, win back or follow up?",
            "Scores come from how recently, how often and how much each customer bought.",
            Sales(extra: "PartyName", required: true)),

        R("retention", "Customers", "Retention", "Are customers coming back, and who stopped?",
            "A customer is new in the period of the first bill in the data.",
            Sales(extra: "PartyName", required: true)),

        R("cohort-retention", "Customers", "Cohort Retention", "How long do customers stay?",
            "Each row follows the customers first billed in one month. Needs a year or more of sales.",
            Sales(extra: "PartyName", required: true)),

        R("customer-ltv", "Customers", "Customer Lifetime Value", "Which customers are worth the effort over time?",
            "Value is estimated from margin, buying frequency and how long customers stay.",
            Sales(extra: "PartyName", required: true), Cost()),

        R("cross-sell", "Customers", "Cross-sell", "Which items are bought together?",
            "Lift above 1 means the pair sells together more often than by chance.",
            Sales(required: true)),

        R("growth-opportunities", "Customers", "Growth Opportunities", "Where is the next sale?",
            "Suggestions come from what similar customers buy and what each customer stopped buying.",
            Sales(extra: "PartyName, Category", required: true)),

        // Purchases
        R("vendor-price-history", "Purchases", "Vendor Price History", "How has the price of one item moved?",
            "Pick a product, and a vendor if you wish. A rise of 5 percent or more against the previous purchase is highlighted.",
            Purchases(extra: "Rate")),

        R("spend-analysis", "Purchases", "Spend Analysis", "Where does the purchase money go?",
            "Switch 'Group by' between vendor, item, category and brand.",
            Purchases(extra: "Category, Brand")),

        R("vendor-concentration", "Purchases", "Vendor Concentration", "How much do we depend on a few vendors?",
            "A high share for one vendor is a supply risk.",
            Purchases()),

        R("price-variance", "Purchases", "Price Variance", "Where did purchase prices change?",
            "The change compares the average rate with the previous period.",
            Purchases(extra: "Rate")),

        R("vendor-discounts", "Purchases", "Vendor Discounts", "What discount does each vendor give?",
            "Compare the same item across vendors.",
            Purchases(extra: "DiscountAmount, GrossAmount")),

        R("vendor-lead-time", "Purchases", "Vendor Lead Time", "How long do vendors take to deliver, and who is late?",
            "Receipts and bills are matched to orders by RefDocNo.",
            new BiReportNeed("Purchase orders", "PURCHASE_ORDER", "DocNo, DocDate, PartyName, ItemName, Qty, ExpectedDeliveryDate", true),
            new BiReportNeed("Goods receipts or bills against orders", "GOODS_RECEIPT,PURCHASE", "DocDate, RefDocNo, ItemName, Qty", true)),

        // Inventory
        R("stock-valuation", "Inventory", "Stock Valuation", "What is the stock worth today, and where is it?",
            "Stock is valued at the weighted average cost of what came in.",
            Stock, new BiReportNeed("Sales bills (reduce stock)", "SALE", "DocNo, DocDate, ItemName, Qty, TaxableAmount")),

        R("stock-ageing", "Inventory", "Stock Ageing", "How long has the stock been lying?",
            "The oldest receipts are taken as sold first.",
            Stock),

        R("stock-movement", "Inventory", "Stock Movement", "What moves fast, slow or not at all?",
            "Classes come from sales in the selected period.",
            Stock, Sales(required: true)),

        R("abc-xyz", "Inventory", "ABC / XYZ", "Which items matter, and whose demand is steady?",
            "A, B, C by value; X, Y, Z by how even the monthly demand is. Needs six months or more.",
            Sales(required: true)),

        R("inventory-turnover", "Inventory", "Inventory Turnover", "How quickly does stock turn into sales?",
            "Days of stock = average stock against daily cost of goods sold.",
            Stock, Sales(required: true), Cost(required: true)),

        R("reorder-suggestion", "Inventory", "Reorder Suggestion", "What should be ordered now, and how much?",
            "Uses recent demand, lead time, stock in hand and open purchase orders.",
            Stock, Sales(required: true), new BiReportNeed("Item reorder levels", "ITEM_INFO", "ItemName, ReorderLevel"),
            new BiReportNeed("Open purchase orders", "PURCHASE_ORDER", "DocNo, DocDate, ItemName, Qty")),

        R("stockout-risk", "Inventory", "Stockout Risk", "What will run out before the next supply arrives?",
            "Days of cover below the lead time is a risk.",
            Stock, Sales(required: true), new BiReportNeed("Orders and receipts for lead time", "PURCHASE_ORDER,GOODS_RECEIPT", "DocNo, RefDocNo, ItemName, Qty")),

        // Cash
        R("cash-forecast", "Cash and finance", "Cash Forecast", "How much cash will there be in the coming weeks?",
            "Expected receipts follow how late customers have paid before.",
            Dues, Payable, Ledger(required: false), Settlements),

        R("working-capital", "Cash and finance", "Working Capital", "How much money is locked in the cycle?",
            "Cash conversion days = stock days + collection days - payment days.",
            Sales(required: true), Dues, Payable, Stock with { Required = false }, Ledger(required: false)),

        R("collection-efficiency", "Cash and finance", "Collection Efficiency", "How well and how fast do we collect?",
            "Needs receipts tied to bills by BillNo to show days taken.",
            Dues, Settlements),

        R("credit-utilisation", "Cash and finance", "Credit Utilisation", "Who is over the credit limit or overdue?",
            "Credit limits come from the party details.",
            Dues, new BiReportNeed("Credit limits", "PARTY_INFO", "PartyName, CreditLimit, CreditDays")),

        R("finance-position", "Cash and finance", "Finance Position", "What do we own, owe and earn?",
            "Figures come from the ledger entries, grouped by LedgerGroup and Nature.",
            Ledger(required: true), Dues with { Required = false }),

        R("fund-flow", "Cash and finance", "Fund Flow", "Where did money come from and go?",
            "Cash and bank ledgers are those with CashBankType.",
            Ledger(required: true)),

        R("budget-vs-actual", "Cash and finance", "Budget vs Actual", "Are we on budget this financial year?",
            "Budgets can be uploaded or typed on the Budgets page.",
            new BiReportNeed("Budget", "BUDGET", "VoucherDate (month), LedgerName (Revenue, GrossProfit or Purchases), Debit", true),
            Sales(required: true), Purchases() with { Required = false }),

        // Planning
        R("sales-forecast", "Planning", "Sales Forecast", "What are sales likely to be next?",
            "The forecast follows the trend and season of past months. Treat it as a guide, not a promise.",
            Sales(required: true), Returns),

        R("what-if", "Planning", "What-if", "What happens to profit if price, volume or cost change?",
            "Move the sliders; nothing is saved.",
            Sales(required: true), Cost(required: true)),
    ];

    /// <summary>
    /// Static initialisers run in textual order, so this must stay below All; moved above it, All
    /// would still be null and type initialisation would fail. Two keys differing only in case also
    /// fail here, since ToDictionary throws on a duplicate key.
    /// </summary>
    private static readonly Dictionary<string, BiReportInfo> ByKey =
        All.ToDictionary(r => r.Key, StringComparer.OrdinalIgnoreCase);

    public static BiReportInfo? Find(string keyOrPath)
    {
        // Null, empty or blank input returns null before any parsing.
        if (string.IsNullOrWhiteSpace(keyOrPath)) return null;
        // Drops any query string and trailing slashes: "/bi/reports/sales-trend/?period=q1"
        // becomes "/bi/reports/sales-trend".
        var key = keyOrPath.Split('?')[0].TrimEnd('/');
        // Takes the text after the last slash, giving "sales-trend" in that example. With no
        // slash, LastIndexOf gives -1 and the whole key is used. Input of only slashes leaves an
        // empty key, which matches nothing; any unknown key yields null, and case is ignored.
        return ByKey.GetValueOrDefault(key[(key.LastIndexOf('/') + 1)..]);
    }

    // A need is met when any of its kinds has uploaded rows in the need's table.
    public static IEnumerable<BiReportNeed> Missing(BiReportInfo report,
        IReadOnlySet<(string Table, string Kind)> have) =>
        report.Needs.Where(n => !n.KindList.Any(k => have.Contains((TableOf(n), k))));

    // Needs that name LedgerName live in the Account table; everything else is a business row.
    public static string TableOf(BiReportNeed need) => need.Columns.Contains("LedgerName", StringComparison.Ordinal) ? "Account" : "Business";
}
