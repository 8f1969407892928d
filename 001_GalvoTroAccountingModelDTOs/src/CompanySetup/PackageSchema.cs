/*
 * Describes the setup workbook as static data, in five sections. Each section names its sheet,
 * title and help text, lists its columns and gives sample rows. Each column carries a required
 * flag, a description, an example value and alternative header spellings. The whole description is
 * built once into a static read-only list, and Find returns one section by its key. The
 * descriptions state cross-sheet rules only in words, such as bills referring to party and item
 * codes and a party's pending bill amounts adding up to its opening balance; nothing here enforces
 * them.
 */
namespace GalvoTro.Accounting.Model.DTOs.CompanySetup;

/// <summary>
/// Single source of truth for the setup package (an Excel file): the sheets,
/// their columns, the accepted header aliases and the sample rows.
///
/// Sections are listed in this order:
///   accounts  -> groups & ledgers (incl. opening balances)
///   parties   -> customers & vendors (a ledger per party is created too)
///   items     -> item master + optional opening stock
///   bills     -> sales & purchase bills
///   vouchers  -> the financial year's accounting entries
/// </summary>
public static class PackageSchema
{
    /// <summary>
    /// Number identifying this layout of the package. Because it is a const, its value is copied
    /// into any other assembly that reads it when that assembly is built, so those assemblies see a
    /// change only after they are rebuilt.
    /// </summary>
    public const int Version = 1;

    /// <summary>
    /// The five sections stay in this fixed order. Each sample row's entries line up by position
    /// with its section's Columns, so adding, removing or reordering a column means editing every
    /// sample row of that section. The samples agree with each other. C001's opening debit of 75520
    /// equals INV-12's pending amount: 1000 × 62 + 100 × 20 = 64000, plus 18% GST of 11520. V001's
    /// 64000 credit equals B-455's pending amount. Total debits, 25000 + 75520 = 100520, match
    /// total credits, 36520 + 64000. Columns declared without Aliases get an empty array from the
    /// params parameter.
    /// </summary>
    public static readonly IReadOnlyList<Section> Sections =
    [
        new("accounts", "Accounts", "Accounts (groups & ledgers)",
            "Chart of accounts: account groups and all NON-party ledgers (cash, bank, expenses, income, taxes, capital, stock, fixed assets ...) with their opening balance. One row per group or ledger.",
            [
                new Column("RowType",
                    Required: true, Description: "Group or Ledger",
                    Example: "Ledger", Aliases: ["Type", "Row Type", "Kind"]),
                new Column("Code",
                    Required: false, Description: "Unique code (auto-generated if blank). Used to refer to this group / ledger.",
                    Example: "CASH", Aliases: ["Group Code", "Ledger Code", "Account Code"]),
                new Column("Name",
                    Required: true, Description: "Group or ledger name",
                    Example: "Cash in Hand", Aliases: ["Ledger Name", "Group Name", "Particulars", "Account Name"]),
                new Column("Group",
                    Required: false, Description: "Group rows: parent group (code or name). Ledger rows: the account group the ledger belongs to (required).",
                    Example: "Current Assets", Aliases: ["Parent", "Under", "Parent Group", "Account Group"]),
                new Column("Nature",
                    Required: false, Description: "Group rows only, top-level groups: Asset / Liability / Equity / Income / Expense (sub-groups inherit)",
                    Example: "Asset", Aliases: ["Nature of Group", "Group Nature"]),
                new Column("AccountType",
                    Required: false, Description: "Ledger rows: defaults from the group's nature",
                    Example: "Asset"),
                new Column("IsBank",
                    Required: false, Description: "Ledger rows: Yes / No",
                    Example: "No", Aliases: ["Is Bank"]),
                new Column("IsCash",
                    Required: false, Description: "Ledger rows: Yes / No",
                    Example: "Yes", Aliases: ["Is Cash"]),
                new Column("OpeningDebit",
                    Required: false, Description: "Opening balance on the debit side",
                    Example: "25000", Aliases: ["Opening Dr", "Debit", "Dr"]),
                new Column("OpeningCredit",
                    Required: false, Description: "Opening balance on the credit side",
                    Example: "", Aliases: ["Opening Cr", "Credit", "Cr"]),
                new Column("Description",
                    Required: false, Description: "Notes",
                    Example: "", Aliases: ["Narration", "Remarks"]),
            ],
            [
                ["Group", "CURASSET", "Current Assets", "", "Asset", "", "", "", "", "", ""],
                ["Ledger", "CASH", "Cash in Hand", "CURASSET", "", "Asset", "No", "Yes", "25000", "", ""],
                ["Ledger", "CAPITAL", "Capital Account", "Capital", "", "Equity", "No", "No", "", "36520", ""],
            ]),

        new("parties", "Parties", "Parties (customers & vendors)",
            "Customers and vendors. A ledger under Sundry Debtors / Sundry Creditors is created and linked for each party. One row per party.",
            [
                new Column("Type",
                    Required: true, Description: "Customer or Vendor",
                    Example: "Customer", Aliases: ["Party Type", "Kind"]),
                new Column("Code",
                    Required: true, Description: "Unique party code - bills and opening balances refer to it",
                    Example: "C001", Aliases: ["Party Code", "Customer Code", "Vendor Code"]),
                new Column("Name",
                    Required: true, Description: "Legal / ledger name",
                    Example: "ABC Traders", Aliases: ["Party Name", "Legal Name", "Particulars"]),
                new Column("TradeName",
                    Required: false, Description: "Trade / display name",
                    Example: "", Aliases: ["Trade Name", "Company Name"]),
                new Column("Gstin",
                    Required: false, Description: "15-character GSTIN",
                    Example: "23ABCDE1234F1Z5", Aliases: ["GST No", "GSTIN/UIN", "GST Number"]),
                new Column("Pan",
                    Required: false, Description: "PAN",
                    Example: "ABCDE1234F", Aliases: ["PAN No"]),
                new Column("Phone",
                    Required: false, Description: "Phone / mobile",
                    Example: "9876543210", Aliases: ["Mobile", "Contact No"]),
                new Column("Email",
                    Required: false, Description: "E-mail",
                    Example: "abc@example.com", Aliases: ["E-Mail"]),
                new Column("AddressLine1",
                    Required: false, Description: "Address line 1",
                    Example: "12 Main Road", Aliases: ["Address", "Address 1"]),
                new Column("AddressLine2",
                    Required: false, Description: "Address line 2",
                    Example: "", Aliases: ["Address 2"]),
                new Column("City",
                    Required: false, Description: "City",
                    Example: "Indore"),
                new Column("State",
                    Required: false, Description: "State name",
                    Example: "Madhya Pradesh"),
                new Column("PinCode",
                    Required: false, Description: "PIN code",
                    Example: "452001", Aliases: ["Pincode", "Zip"]),
                new Column("CreditLimit",
                    Required: false, Description: "Customers only",
                    Example: "100000", Aliases: ["Credit Limit"]),
                new Column("CreditDays",
                    Required: false, Description: "Credit period in days",
                    Example: "30", Aliases: ["Credit Days", "Credit Period"]),
                new Column("Category",
                    Required: false, Description: "e.g. Business / Individual",
                    Example: "Business", Aliases: ["Party Category"]),
                new Column("OpeningDebit",
                    Required: false, Description: "Opening balance receivable (customers normally debit)",
                    Example: "118000", Aliases: ["Opening Dr", "Debit"]),
                new Column("OpeningCredit",
                    Required: false, Description: "Opening balance payable (vendors normally credit)",
                    Example: "", Aliases: ["Opening Cr", "Credit"]),
            ],
            [
                ["Customer", "C001", "ABC Traders", "", "23ABCDE1234F1Z5", "ABCDE1234F", "9876543210", "abc@example.com",
                    "12 Main Road", "", "Indore", "Madhya Pradesh", "452001", "100000", "30", "Business", "75520", ""],
                ["Vendor", "V001", "XYZ Suppliers", "", "27ABCDE1234F1Z5", "", "", "", "5 Industrial Area", "",
                    "Pune", "Maharashtra", "411001", "", "45", "Business", "", "64000"],
            ]),

        new("items", "Items", "Items & opening stock",
            "Item master with optional opening stock. For stock in several warehouses repeat the item row (same Code) with the other warehouse - only the Warehouse, Qty and Rate of the repeated row are used.",
            [
                new Column("Code",
                    Required: true, Description: "Unique item code - bill lines refer to it",
                    Example: "ITM001", Aliases: ["Item Code", "Product Code", "Part No"]),
                new Column("Name",
                    Required: true, Description: "Item name",
                    Example: "Steel Rod 12mm", Aliases: ["Item Name", "Product Name", "Particulars"]),
                new Column("Category",
                    Required: false, Description: "Created if missing",
                    Example: "Raw Material", Aliases: ["Item Group", "Stock Group"]),
                new Column("Unit",
                    Required: false, Description: "Unit of measure; must already exist",
                    Example: "Kg", Aliases: ["UOM", "Units"]),
                new Column("ProductType",
                    Required: false, Description: "e.g. Finished Goods / Raw Material / Service",
                    Example: "Raw Material", Aliases: ["Product Type"]),
                new Column("IsService",
                    Required: false, Description: "Yes / No",
                    Example: "No", Aliases: ["Is Service"]),
                new Column("StockTracked",
                    Required: false, Description: "Yes / No (default Yes for goods)",
                    Example: "Yes", Aliases: ["Stock Tracked"]),
                new Column("Barcode",
                    Required: false, Description: "Barcode",
                    Example: ""),
                new Column("Sku",
                    Required: false, Description: "SKU",
                    Example: ""),
                new Column("ReorderLevel",
                    Required: false, Description: "Reorder level",
                    Example: "50", Aliases: ["Reorder Level"]),
                new Column("SalesPrice",
                    Required: false, Description: "Default selling price",
                    Example: "75", Aliases: ["Selling Price", "Sale Rate"]),
                new Column("CostPrice",
                    Required: false, Description: "Default purchase / cost price",
                    Example: "62", Aliases: ["Purchase Price", "Purchase Rate"]),
                new Column("Mrp",
                    Required: false, Description: "MRP",
                    Example: ""),
                new Column("Warehouse",
                    Required: false, Description: "Warehouse / godown (default warehouse if blank)",
                    Example: "Main Warehouse", Aliases: ["Godown", "Location"]),
                new Column("Qty",
                    Required: false, Description: "Opening stock quantity",
                    Example: "500", Aliases: ["Quantity", "Closing Qty"]),
                new Column("Rate",
                    Required: false, Description: "Opening stock rate per unit",
                    Example: "62", Aliases: ["Opening Rate"]),
                new Column("Description",
                    Required: false, Description: "Description",
                    Example: ""),
            ],
            [
                ["ITM001", "Steel Rod 12mm", "Raw Material", "Kg", "", "No", "Yes", "", "", "50", "75", "62", "", "Main Warehouse", "500", "62", ""],
                ["ITM001", "Steel Rod 12mm", "", "", "", "", "", "", "", "", "", "", "", "Branch Godown", "120", "62", ""],
            ]),

        new("bills", "Bills", "Bills (sales & purchase outstanding / invoices)",
            "Sales and purchase bills. One row per bill for outstanding-only bills, OR several rows (one per item line, repeating Type + PartyCode + BillNo) for bills with item lines. Each party's PENDING amounts must add up to the party's opening balance.",
            [
                new Column("Type",
                    Required: true, Description: "Sales or Purchase",
                    Example: "Sales", Aliases: ["Bill Type"]),
                new Column("PartyCode",
                    Required: true, Description: "Customer / vendor code from the Parties sheet",
                    Example: "C001", Aliases: ["Party", "Customer", "Vendor", "Party Name"]),
                new Column("BillNo",
                    Required: true, Description: "Bill / invoice number",
                    Example: "INV-12", Aliases: ["Invoice No", "Bill No", "Reference", "Ref No"]),
                new Column("BillDate",
                    Required: false, Description: "Bill date (first row of the bill)",
                    Example: "2026-02-10", Aliases: ["Date", "Invoice Date"]),
                new Column("DueDate",
                    Required: false, Description: "Due date (first row of the bill)",
                    Example: "2026-03-12", Aliases: ["Due On", "Due Date"]),
                new Column("Pending",
                    Required: false, Description: "Pending (outstanding) amount of the whole bill. Required for outstanding-only bills; defaults to the bill total when item lines are given; 0 = fully paid history",
                    Example: "75520", Aliases: ["Pending Amount", "Outstanding", "Balance", "Amount"]),
                new Column("Total",
                    Required: false, Description: "Bill total incl. tax (checked against the lines)",
                    Example: "75520", Aliases: ["Bill Total", "Invoice Total", "Grand Total"]),
                new Column("ItemCode",
                    Required: false, Description: "Item line: item code (item master). Leave blank for outstanding-only bills.",
                    Example: "ITM001", Aliases: ["Item Code", "Item"]),
                new Column("Description",
                    Required: false, Description: "Item line: description",
                    Example: "Steel Rod 12mm"),
                new Column("Qty",
                    Required: false, Description: "Item line: quantity",
                    Example: "10", Aliases: ["Quantity"]),
                new Column("Unit",
                    Required: false, Description: "Item line: unit",
                    Example: "Kg", Aliases: ["UOM"]),
                new Column("Rate",
                    Required: false, Description: "Item line: rate per unit",
                    Example: "62"),
                new Column("Discount",
                    Required: false, Description: "Item line: discount amount",
                    Example: "0", Aliases: ["Disc"]),
                new Column("GstPercent",
                    Required: false, Description: "Item line: GST % (CGST+SGST or IGST is derived from the party's GSTIN state)",
                    Example: "18", Aliases: ["GST%", "Tax %", "GST"]),
            ],
            [
                ["Sales", "C001", "INV-12", "2026-02-10", "2026-03-12", "75520", "75520", "ITM001", "Steel Rod 12mm", "1000", "Kg", "62", "0", "18"],
                ["Sales", "C001", "INV-12", "", "", "", "", "ITM002", "Bolt", "100", "Nos", "20", "0", "18"],
                ["Purchase", "V001", "B-455", "2026-03-01", "2026-04-15", "64000", "", "", "", "", "", "", "", ""],
            ]),

        new("vouchers", "Vouchers", "Vouchers (year's accounting entries)",
            "The financial year's double-entry transactions: receipts, payments, journals, contra, and the ledger postings of sales / purchase / credit / debit notes. One row per voucher LINE: repeat Type + VoucherNo (and the date on the first row) for every line of the same voucher. Every voucher must balance (total Debit = total Credit) and be dated inside the financial year. Posted as history: ledgers / party statements / trial balance include them; no stock or document is created. Bills dated inside the year that are still unpaid can be listed on the Bills sheet (they are not required to tally with the opening balance).",
            [
                new Column("Type",
                    Required: true, Description: "Receipt, Payment, Journal, Contra, Sales, Purchase, CreditNote or DebitNote (unknown types are posted as Journal)",
                    Example: "Receipt", Aliases: ["Voucher Type", "VchType", "Kind"]),
                new Column("VoucherNo",
                    Required: true, Description: "Voucher number (unique per type)",
                    Example: "RCPT-101", Aliases: ["Voucher No", "Vch No", "Number"]),
                new Column("Date",
                    Required: false, Description: "Voucher date (first row of the voucher) - must fall in the financial year",
                    Example: "2026-05-14", Aliases: ["Voucher Date", "Vch Date"]),
                new Column("Ledger",
                    Required: true, Description: "Ledger or party (code, name or GSTIN) - must already exist",
                    Example: "ABC Traders", Aliases: ["Account", "Particulars", "Ledger Name", "Party"]),
                new Column("Debit",
                    Required: false, Description: "Debit amount of this line",
                    Example: "", Aliases: ["Dr", "Debit Amount"]),
                new Column("Credit",
                    Required: false, Description: "Credit amount of this line",
                    Example: "50000", Aliases: ["Cr", "Credit Amount"]),
                new Column("Narration",
                    Required: false, Description: "Line / voucher narration",
                    Example: "Received against INV-12", Aliases: ["Remarks", "Note"]),
                new Column("Reference",
                    Required: false, Description: "Bill / invoice number this line relates to (informational)",
                    Example: "INV-12", Aliases: ["Ref No", "Bill No"]),
            ],
            [
                ["Receipt", "RCPT-101", "2026-05-14", "HDFC Bank", "50000", "", "Received against INV-12", "INV-12"],
                ["Receipt", "RCPT-101", "", "ABC Traders", "", "50000", "", "INV-12"],
                ["Payment", "PAY-7", "2026-05-20", "XYZ Suppliers", "30000", "", "Paid against B-455", "B-455"],
                ["Payment", "PAY-7", "", "HDFC Bank", "", "30000", "", ""],
            ]),
    ];

    /// <summary>
    /// Compares keys with the default ordinal, case-sensitive string equality. So "accounts" finds
    /// the first section, while "Accounts", which is its sheet name, finds nothing. An unknown or
    /// mismatched key returns null. Each of the five keys is distinct, so at most one section can
    /// match.
    /// </summary>
    public static Section? Find(string key) =>
        Sections.FirstOrDefault(s => s.Key == key);

    /// <summary>One spreadsheet column.</summary>
    /// <param name="Name">Canonical header text.</param>
    /// <param name="Required">Whether the column must be present.</param>
    /// <param name="Description">What to put in the column (help text).</param>
    /// <param name="Example">Example value (help text).</param>
    /// <param name="Aliases">Accepted alternative header spellings.</param>
    public sealed record Column(
        string Name, bool Required, string Description, string Example,
        params string[] Aliases);

    /// <param name="Key">Stable key of the section.</param>
    /// <param name="Sheet">Workbook sheet / worksheet name.</param>
    /// <param name="Title">Display title of the section.</param>
    /// <param name="Description">What the section holds.</param>
    /// <param name="SampleRows">Example data rows.</param>
    public sealed record Section(
        string Key, string Sheet, string Title, string Description,
        IReadOnlyList<Column> Columns, IReadOnlyList<string[]> SampleRows);
}
