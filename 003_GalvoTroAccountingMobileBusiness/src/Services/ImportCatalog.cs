/*
 * Defines the fixed set of importable data kinds and, for each one, the target fields that a
 * spreadsheet column can be mapped to. Each kind is built from a key, several display strings, two
 * boolean flags and a list of field definitions. Each field gives a target name and a label, and
 * may add a Required flag, help text and the other header names it commonly appears under. Callers
 * read the whole list through All or pick one kind by key through Find.
 */
using GalvoTro.Accounting.Model;
using GalvoTro.Accounting.Trade.UI;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// Catalog of importable entities: their target fields (from the real contracts) and the
/// aliases each field commonly appears under in exports from Tally / Zoho Books / Excel.
/// </summary>
public static class ImportCatalog
{
    /// <summary>
    /// Built once when the class is initialised and exposed read-only. Entries keep the order
    /// written here: account groups, ledgers, customers, vendors, items, opening balances, then
    /// sales and purchase outstanding bills. The eight keys are distinct, and every kind marks at
    /// least one field Required. Customer and vendor fields are the same except that only customers
    /// carry CreditLimit. Aliases repeat across kinds: Particulars appears under every kind except
    /// account groups.
    /// </summary>
    public static readonly IReadOnlyList<ImportKind> All =
    [
        new("account-groups", "Account Groups", "layers", "c4", "Chart of accounts groups", false, false,
            [
                new("GroupName", "Group name", Required: true, Aliases: new[] { "Name", "Group", "Ledger Group", "Account Group" }),
                new("GroupCode", "Group code", Help: "Leave unmapped to auto-generate", Aliases: new[] { "Code" }),
                new("ParentGroup", "Parent group", Help: "Code or name of the parent group", Aliases: new[] { "Parent", "Under", "Primary Group", "Group Under" }),
                new("Nature", "Nature", Help: "Asset / Liability / Equity / Income / Expense (inherited from parent if blank)", Aliases: new[] { "Nature of Group", "Group Type", "Type" }),
                new("SortOrder", "Sort order"),
            ]),
        new("ledgers", "Ledgers", "book", "c1", "Ledger accounts", false, false,
            [
                new("LedgerName", "Ledger name", Required: true, Aliases: new[] { "Name", "Ledger", "Account Name", "Particulars" }),
                new("LedgerCode", "Ledger code", Help: "Leave unmapped to auto-generate", Aliases: new[] { "Code", "Account Code" }),
                new("Group", "Account group", Required: true, Help: "Group code or name the ledger belongs to", Aliases: new[] { "Under", "Group Name", "Parent", "Account Group" }),
                new("AccountType", "Account type", Help: "Defaults from the group's nature", Aliases: new[] { "Type", "Nature" }),
                new("IsBank", "Is bank account", Help: "Yes / No", Aliases: new[] { "Bank" }),
                new("IsCash", "Is cash account", Help: "Yes / No", Aliases: new[] { "Cash" }),
                new("Description", "Description", Aliases: new[] { "Narration", "Remarks" }),
            ]),
        new("customers", "Customers", "users", "c2", "Customer master", false, false,
            [
                new("LegalName", "Name", Required: true, Help: "Customer / party name", Aliases: new[] { "Party Name", "Customer Name", "Ledger Name", "Particulars", "Name of Party" }),
                new("Code", "Code", Help: "Leave unmapped to auto-generate", Aliases: new[] { "Customer Code", "Party Code", "Account Code" }),
                new("TradeName", "Trade / Display name", Aliases: new[] { "Trade Name", "Company Name", "Display Name" }),
                new("Gstin", "GSTIN", Help: "15-character GST number", Aliases: new[] { "GST No", "GSTIN/UIN", "GST Number", "GSTIN No", "GST" }),
                new("Pan", "PAN", Aliases: new[] { "PAN No", "IT PAN", "PAN Number" }),
                new("Phone", "Phone", Aliases: new[] { "Mobile", "Contact No", "Telephone", "Mobile No" }),
                new("Email", "Email", Aliases: new[] { "E-Mail", "Email Id" }),
                new("AddressLine1", "Address line 1", Aliases: new[] { "Address", "Address 1", "Street" }),
                new("AddressLine2", "Address line 2", Aliases: new[] { "Address 2", "Area" }),
                new("City", "City", Aliases: new[] { "Town", "District" }),
                new("State", "State", Help: "State name", Aliases: new[] { "Province" }),
                new("CreditLimit", "Credit limit", Aliases: new[] { "Credit Limit", "Limit" }),
                new("CreditDays", "Credit days", Aliases: new[] { "Credit Period", "Credit Days", "Days" }),
                new("PinCode", "PIN code", Aliases: new[] { "Pincode", "Zip", "Postal Code" }),
                new("PartyType", "Party type", Help: "e.g. Business / Individual", Aliases: new[] { "Type", "Category" }),
                new("ExternalRefNo", "Old system reference", Help: "Id / code in the old system", Aliases: new[] { "Ref No", "Old Code" }),
            ]),
        new("vendors", "Vendors", "truck", "c3", "Vendor master", false, false,
            [
                new("LegalName", "Name", Required: true, Help: "Vendor / party name", Aliases: new[] { "Party Name", "Vendor Name", "Ledger Name", "Particulars", "Name of Party" }),
                new("Code", "Code", Help: "Leave unmapped to auto-generate", Aliases: new[] { "Vendor Code", "Party Code", "Account Code" }),
                new("TradeName", "Trade / Display name", Aliases: new[] { "Trade Name", "Company Name", "Display Name" }),
                new("Gstin", "GSTIN", Help: "15-character GST number", Aliases: new[] { "GST No", "GSTIN/UIN", "GST Number", "GSTIN No", "GST" }),
                new("Pan", "PAN", Aliases: new[] { "PAN No", "IT PAN", "PAN Number" }),
                new("Phone", "Phone", Aliases: new[] { "Mobile", "Contact No", "Telephone", "Mobile No" }),
                new("Email", "Email", Aliases: new[] { "E-Mail", "Email Id" }),
                new("AddressLine1", "Address line 1", Aliases: new[] { "Address", "Address 1", "Street" }),
                new("AddressLine2", "Address line 2", Aliases: new[] { "Address 2", "Area" }),
                new("City", "City", Aliases: new[] { "Town", "District" }),
                new("State", "State", Help: "State name", Aliases: new[] { "Province" }),
                new("CreditDays", "Credit days", Aliases: new[] { "Credit Period", "Credit Days", "Days" }),
                new("PinCode", "PIN code", Aliases: new[] { "Pincode", "Zip", "Postal Code" }),
                new("PartyType", "Party type", Help: "e.g. Business / Individual", Aliases: new[] { "Type", "Category" }),
                new("ExternalRefNo", "Old system reference", Help: "Id / code in the old system", Aliases: new[] { "Ref No", "Old Code" }),
            ]),
        new("items", "Items & Stock", "package", "c6", "Products & services", true, true,
            [
                new("ProductName", "Item name", Required: true, Aliases: new[] { "Name", "Product", "Product Name", "Description of Goods", "Particulars", "Item" }),
                new("ProductCode", "Item code", Help: "Leave unmapped to auto-generate", Aliases: new[] { "Code", "Part No", "Item No", "Product Code" }),
                new("Category", "Category", Help: "Created if missing", Aliases: new[] { "Item Group", "Under", "Group", "Stock Group" }),
                new("Uom", "Unit of measure", Help: "Must be an existing unit", Aliases: new[] { "Unit", "UOM", "Units", "Base Units" }),
                new("ProductType", "Product type", Aliases: new[] { "Type" }),
                new("IsService", "Is service", Help: "Yes / No"),
                new("StockTracked", "Stock tracked", Help: "Yes / No (default Yes for goods)"),
                new("Barcode", "Barcode", Aliases: new[] { "EAN" }),
                new("Sku", "SKU"),
                new("ReorderLevel", "Reorder level", Aliases: new[] { "Reorder Qty", "Minimum Stock" }),
                new("SalesPrice", "Selling price", Aliases: new[] { "Sale Rate", "Selling Rate", "Sales Price", "Rate" }),
                new("CostPrice", "Cost / purchase price", Aliases: new[] { "Purchase Rate", "Purchase Price", "Cost" }),
                new("Mrp", "MRP"),
                new("Warehouse", "Warehouse / godown", Help: "Default warehouse is used if blank", Aliases: new[] { "Godown", "Location", "Store" }),
                new("Quantity", "Opening quantity", Help: "Opening stock quantity", Aliases: new[] { "Qty", "Closing Qty", "Closing Quantity", "Stock", "On Hand", "Quantity" }),
                new("Rate", "Opening rate", Help: "Per-unit value of opening stock", Aliases: new[] { "Opening Rate", "Valuation Rate", "Stock Rate" }),
                new("Description", "Description", Aliases: new[] { "Remarks" }),
            ]),
        new("opening-balances", "Opening Balances", "clipboard", "c5", "Opening trial balance", true, true,
            [
                // Matched against the catalogue of every ledger, customer and vendor — so an
                // opening-balance row can name any party, not just ledgers.
                new("Ledger", "Ledger / party", Required: true, Help: "Ledger code or name; customers and vendors match by name, code or GSTIN", Aliases: new[] { "Particulars", "Ledger Name", "Account", "Account Name", "Name", "Party" }),
                new("Debit", "Debit", Help: "Use Debit + Credit, or Amount + Dr/Cr", Aliases: new[] { "Debit Amount", "Dr", "Opening Dr" }),
                new("Credit", "Credit", Aliases: new[] { "Credit Amount", "Cr", "Opening Cr" }),
                new("Amount", "Amount", Help: "Use together with Dr/Cr (or '1200 Dr')", Aliases: new[] { "Closing Balance", "Opening Balance", "Balance" }),
                new("DrCr", "Dr / Cr", Aliases: new[] { "Dr/Cr", "Balance Type", "Type", "Side" }),
            ]),
        new("sales-bills", "Sales Outstanding", "file-text", "c2", "Sales outstanding bills", true, true,
            [
                new("Party", "Customer", Required: true, Help: "Name, code or GSTIN", Aliases: new[] { "Party Name", "Customer Name", "Name", "Particulars", "Ledger" }),
                new("BillNo", "Bill / invoice no.", Required: true, Aliases: new[] { "Invoice No", "Bill No", "Reference", "Ref No", "Voucher No", "Bill Ref", "Ref. No." }),
                new("BillDate", "Bill date", Aliases: new[] { "Date", "Invoice Date", "Bill Date" }),
                new("DueDate", "Due date", Aliases: new[] { "Due On", "Due Date" }),
                new("Amount", "Outstanding amount", Required: true, Help: "Pending / outstanding amount of the bill", Aliases: new[] { "Pending Amount", "Pending", "Outstanding", "Balance", "Amount", "Closing Balance" }),
            ]),
        new("purchase-bills", "Purchase Outstanding", "cart", "c3", "Purchase outstanding bills", true, true,
            [
                new("Party", "Vendor", Required: true, Help: "Name, code or GSTIN", Aliases: new[] { "Party Name", "Vendor Name", "Supplier", "Name", "Particulars", "Ledger" }),
                new("BillNo", "Bill / invoice no.", Required: true, Aliases: new[] { "Invoice No", "Bill No", "Reference", "Ref No", "Voucher No", "Bill Ref", "Ref. No." }),
                new("BillDate", "Bill date", Aliases: new[] { "Date", "Invoice Date", "Bill Date" }),
                new("DueDate", "Due date", Aliases: new[] { "Due On", "Due Date" }),
                new("Amount", "Outstanding amount", Required: true, Help: "Pending / outstanding amount of the bill", Aliases: new[] { "Pending Amount", "Pending", "Outstanding", "Balance", "Amount", "Closing Balance" }),
            ]),
    ];

    /// <summary>
    /// Scans All in order and returns the first kind whose key matches under ordinal,
    /// case-insensitive comparison, so ledgers and LEDGERS both find the ledger kind. An unknown
    /// key returns null rather than throwing. Titles are not matched, so passing Sales Outstanding
    /// instead of sales-bills yields null.
    /// </summary>
    public static ImportKind? Find(string key) => All.FirstOrDefault(k => k.Key.Equals(key, StringComparison.OrdinalIgnoreCase));
}
