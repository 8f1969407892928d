namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// The column sets of the two upload books, the bill book and the day book. It also holds
/// the row and entry types each book accepts and the sign each row type carries.
/// </summary>
public static class BiColumnCatalog
{
    /// <summary>How a row type counts toward value: 1 adds, -1 takes back, 0 carries no value.</summary>
    public static int Sign(string rowType) => rowType switch
    {
        "SALE" => 1,
        "SALE_RETURN" => -1,
        "PURCHASE" => 1,
        "PURCHASE_RETURN" => -1,
        "SALE_CREDIT_NOTE" => -1,
        "SALE_DEBIT_NOTE" => 1,
        "PURCHASE_CREDIT_NOTE" => -1,
        "PURCHASE_DEBIT_NOTE" => 1,
        "OPENING_STOCK" => 1,
        "STOCK_IN" => 1,
        "STOCK_OUT" => 1,
        "TRANSFER" => 1,
        "SALES_ORDER" => 1,
        "PURCHASE_ORDER" => 1,
        "GOODS_RECEIPT" => 1,
        "QUOTATION" => 1,
        "TARGET" => 1,
        "ITEM_INFO" => 0,
        "PARTY_INFO" => 0,
        _ => 0,
    };

    /// <summary>How a row type moves stock: 1 brings goods in, -1 sends them out, 0 leaves stock alone.</summary>
    public static int StockDirection(string rowType) => rowType switch
    {
        "SALE" => -1,
        "SALE_RETURN" => 1,
        "PURCHASE" => 1,
        "PURCHASE_RETURN" => -1,
        "SALE_CREDIT_NOTE" => 0,
        "SALE_DEBIT_NOTE" => 0,
        "PURCHASE_CREDIT_NOTE" => 0,
        "PURCHASE_DEBIT_NOTE" => 0,
        "OPENING_STOCK" => 1,
        "STOCK_IN" => 1,
        "STOCK_OUT" => -1,
        "TRANSFER" => -1,
        "SALES_ORDER" => 0,
        "PURCHASE_ORDER" => 0,
        "GOODS_RECEIPT" => 0,
        "QUOTATION" => 0,
        "TARGET" => 0,
        "ITEM_INFO" => 0,
        "PARTY_INFO" => 0,
        _ => 0,
    };

    /// <summary>The bill book's columns, in sheet order.</summary>
    public static readonly IReadOnlyList<BiColumn> Business =
    [
        new BiColumn("RowType", BiKind.Text, 24, "Required", "Bill and row", "What the row is", "one of the row types", ["type", "transaction type", "voucher type", "doc type", "document type", "bill type", "invoice type", "entry type"]),
        new BiColumn("DocNo", BiKind.Text, 60, "Required", "Bill and row", "Bill or document number", "INV-1001", ["bill no", "bill number", "invoice no", "invoice number", "inv no", "voucher no", "document no", "order no"]),
        new BiColumn("DocDate", BiKind.Date, 0, "Required", "Bill and row", "Date of the document", "2026-04-10; for TARGET the month start", ["date", "bill date", "invoice date", "voucher date", "document date", "txn date", "transaction date"]),
        new BiColumn("LineNo", BiKind.Integer, 0, "Recommended", "Bill and row", "Line number inside the document", "starts at 1", ["line", "sr no", "s no", "sl no", "serial"]),
        new BiColumn("DocStatus", BiKind.Text, 20, "Optional", "Bill and row", "Draft, Posted or Cancelled", "empty means Posted", ["status"]),
        new BiColumn("RefDocNo", BiKind.Text, 60, "Optional", "Bill and row", "Original bill or order this row answers", "SO-12", ["reference no", "ref no", "original bill no", "order ref", "against"]),
        new BiColumn("RefDocDate", BiKind.Date, 0, "Optional", "Bill and row", "Date of that original document", "", []),
        new BiColumn("Branch", BiKind.Text, 100, "Optional", "Bill and row", "Branch name", "", []),
        new BiColumn("Warehouse", BiKind.Text, 100, "Optional", "Bill and row", "Warehouse the goods are in", "empty means Main", ["godown", "store", "location"]),
        new BiColumn("ToWarehouse", BiKind.Text, 100, "Optional", "Bill and row", "Receiving warehouse of a transfer", "TRANSFER rows only", ["to godown", "destination"]),
        new BiColumn("SalesPerson", BiKind.Text, 100, "Optional", "Bill and row", "Person who sold", "", ["salesman", "sales man", "sales executive", "agent"]),
        new BiColumn("Channel", BiKind.Text, 50, "Optional", "Bill and row", "Counter, online, dealer and so on", "", ["sales channel"]),
        new BiColumn("PaymentMode", BiKind.Text, 40, "Optional", "Bill and row", "How the bill was paid [bill]", "Cash, UPI", ["payment type", "mode of payment"]),
        new BiColumn("DueDate", BiKind.Date, 0, "Recommended", "Bill and row", "Date payment is due [bill]", "", ["due on"]),
        new BiColumn("CreditDays", BiKind.Integer, 0, "Optional", "Bill and row", "Credit days given [bill]", "30", ["credit period", "terms"]),
        new BiColumn("PartyCode", BiKind.Text, 50, "Optional", "Party", "Customer or vendor code", "", ["customer code", "vendor code", "supplier code"]),
        new BiColumn("PartyName", BiKind.Text, 200, "Recommended", "Party", "Customer or vendor name", "empty on a cash sale", ["party", "customer", "customer name", "buyer", "vendor", "vendor name", "supplier", "supplier name", "account name", "particulars"]),
        new BiColumn("PartyGSTIN", BiKind.Text, 15, "Optional", "Party", "GST number of the party", "15 characters", ["gstin", "gst no", "gstin uin", "tax number"]),
        new BiColumn("PartyGroup", BiKind.Text, 100, "Optional", "Party", "Dealer, retail, distributor", "", ["customer group", "party type"]),
        new BiColumn("City", BiKind.Text, 100, "Optional", "Party", "City", "", ["town"]),
        new BiColumn("State", BiKind.Text, 100, "Recommended", "Party", "State", "Delhi", ["state name"]),
        new BiColumn("PlaceOfSupply", BiKind.Text, 100, "Optional", "Party", "Place of supply of the bill", "", ["pos"]),
        new BiColumn("Pincode", BiKind.Text, 12, "Optional", "Party", "Postal code", "", ["pin", "pin code", "zip"]),
        new BiColumn("Mobile", BiKind.Text, 20, "Optional", "Party", "Mobile number", "personal data: only when needed", ["phone", "contact no", "mobile no"]),
        new BiColumn("CreditLimit", BiKind.Number, 0, "Optional", "Party", "Credit limit of the party", "latest value is used", []),
        new BiColumn("ItemCode", BiKind.Text, 60, "Recommended", "Item", "Item code", "", ["product code", "sku", "part no", "part number"]),
        new BiColumn("ItemName", BiKind.Text, 250, "Required", "Item", "Item name", "empty only on a note without goods or a PARTY_INFO row", ["item", "product", "product name", "stock item", "description", "name of item", "material"]),
        new BiColumn("Barcode", BiKind.Text, 60, "Optional", "Item", "Barcode", "", []),
        new BiColumn("Category", BiKind.Text, 100, "Recommended", "Item", "Category", "", ["item group", "stock group", "product category"]),
        new BiColumn("SubCategory", BiKind.Text, 100, "Optional", "Item", "Sub category", "", []),
        new BiColumn("Brand", BiKind.Text, 100, "Optional", "Item", "Brand", "", ["make", "manufacturer"]),
        new BiColumn("HSN", BiKind.Text, 12, "Optional", "Item", "HSN or SAC code", "", ["hsn sac", "hsn code", "sac"]),
        new BiColumn("Unit", BiKind.Text, 20, "Recommended", "Item", "Unit of the quantity", "Pcs", ["uom", "units"]),
        new BiColumn("BatchNo", BiKind.Text, 60, "Optional", "Item", "Batch number", "", ["batch", "lot no"]),
        new BiColumn("SerialNo", BiKind.Text, 500, "Optional", "Item", "Serial numbers", "comma separated", ["serial number", "imei"]),
        new BiColumn("ExpiryDate", BiKind.Date, 0, "Optional", "Item", "Expiry of the batch", "", ["expiry", "exp date"]),
        new BiColumn("ReorderLevel", BiKind.Number, 0, "Optional", "Item", "Quantity at which to reorder", "latest value is used", ["reorder", "min stock"]),
        new BiColumn("StockTracked", BiKind.Flag, 0, "Optional", "Item", "Whether stock is kept for the item", "", []),
        new BiColumn("ListPrice", BiKind.Number, 0, "Optional", "Item", "List selling price", "latest value is used", ["selling price", "sale price"]),
        new BiColumn("MinPrice", BiKind.Number, 0, "Optional", "Item", "Lowest allowed selling price", "", []),
        new BiColumn("Qty", BiKind.Number, 0, "Required", "Quantity and amount", "Quantity of the line", "positive; the row type gives the sign", ["quantity", "billed qty", "qnty", "nos"]),
        new BiColumn("FreeQty", BiKind.Number, 0, "Optional", "Quantity and amount", "Free quantity", "", ["free", "scheme qty"]),
        new BiColumn("Rate", BiKind.Number, 0, "Recommended", "Quantity and amount", "Price per unit before tax", "80", ["price", "unit price", "unit rate"]),
        new BiColumn("MRP", BiKind.Number, 0, "Optional", "Quantity and amount", "Maximum retail price", "", ["max retail price"]),
        new BiColumn("GrossAmount", BiKind.Number, 0, "Optional", "Quantity and amount", "Qty times rate", "", ["gross", "gross value"]),
        new BiColumn("DiscountAmount", BiKind.Number, 0, "Optional", "Quantity and amount", "Discount of the line", "", ["discount", "disc amt", "disc"]),
        new BiColumn("DiscountSource", BiKind.Text, 100, "Optional", "Quantity and amount", "Where the discount came from", "Manual, Scheme", []),
        new BiColumn("TaxableAmount", BiKind.Number, 0, "Required", "Quantity and amount", "Value after discount, before tax", "Qty x Rate - Discount when empty", ["amount", "taxable", "taxable value", "basic amount", "net amount", "value"]),
        new BiColumn("TaxRate", BiKind.Number, 0, "Optional", "Quantity and amount", "Tax percentage", "18", ["gst rate", "tax percent", "gst percent"]),
        new BiColumn("CGST", BiKind.Number, 0, "Optional", "Quantity and amount", "Central GST amount", "", ["cgst amount", "cgst amt"]),
        new BiColumn("SGST", BiKind.Number, 0, "Optional", "Quantity and amount", "State GST amount", "", ["sgst amount", "sgst amt", "utgst"]),
        new BiColumn("IGST", BiKind.Number, 0, "Optional", "Quantity and amount", "Integrated GST amount", "", ["igst amount", "igst amt"]),
        new BiColumn("Cess", BiKind.Number, 0, "Optional", "Quantity and amount", "Cess amount", "", ["cess amount"]),
        new BiColumn("OtherTax", BiKind.Number, 0, "Optional", "Quantity and amount", "Tax that is not GST", "", []),
        new BiColumn("LineTotal", BiKind.Number, 0, "Recommended", "Quantity and amount", "Line value including tax", "", ["line amount", "total amount"]),
        new BiColumn("CostRate", BiKind.Number, 0, "Recommended", "Quantity and amount", "Cost per unit of a sale or receipt", "empty: taken from purchases", ["cost", "cost price", "purchase rate"]),
        new BiColumn("CostSource", BiKind.Text, 50, "Optional", "Quantity and amount", "How the cost was found", "", []),
        new BiColumn("ReturnReason", BiKind.Text, 250, "Optional", "Quantity and amount", "Why goods came back", "", []),
        new BiColumn("MarketPrice", BiKind.Number, 0, "Optional", "Quantity and amount", "Expected selling price today", "", []),
        new BiColumn("ReverseCharge", BiKind.Flag, 0, "Optional", "Bill totals, dues and target", "Reverse charge applies [bill]", "", []),
        new BiColumn("ITCEligible", BiKind.Flag, 0, "Optional", "Bill totals, dues and target", "Input tax credit allowed", "", []),
        new BiColumn("TCSAmount", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Tax collected at source [bill]", "", []),
        new BiColumn("TDSAmount", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Tax deducted at source [bill]", "", []),
        new BiColumn("OtherCharges", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Freight, packing [bill]", "", []),
        new BiColumn("RoundOff", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Round off [bill]", "", []),
        new BiColumn("InvoiceTotal", BiKind.Number, 0, "Recommended", "Bill totals, dues and target", "Total of the bill [bill]", "repeated on each line, counted once", ["bill amount", "invoice value", "grand total", "bill total", "invoice total"]),
        new BiColumn("PaidAmount", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Paid against the bill [bill]", "", ["paid", "received"]),
        new BiColumn("BalanceAmount", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Still to be paid [bill]", "", ["balance", "pending", "outstanding"]),
        new BiColumn("AsOfDate", BiKind.Date, 0, "Optional", "Bill totals, dues and target", "Date of Paid and Balance [bill]", "", []),
        new BiColumn("Currency", BiKind.Text, 3, "Optional", "Bill totals, dues and target", "Currency of the bill", "INR", []),
        new BiColumn("ExchangeRate", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Rate to the company currency", "1", []),
        new BiColumn("Narration", BiKind.Text, 500, "Optional", "Bill totals, dues and target", "Note on the row", "", ["remarks", "notes", "comment"]),
        new BiColumn("ExpectedDeliveryDate", BiKind.Date, 0, "Optional", "Bill totals, dues and target", "Promised delivery date of an order", "", []),
        new BiColumn("RefLineNo", BiKind.Integer, 0, "Optional", "Bill totals, dues and target", "Line of the order this row answers", "", []),
        new BiColumn("EntrySeq", BiKind.Integer, 0, "Optional", "Bill totals, dues and target", "Order of entries inside one day", "", []),
        new BiColumn("TargetProfit", BiKind.Number, 0, "Optional", "Bill totals, dues and target", "Gross profit target of a TARGET row", "", []),
    ];

    /// <summary>The day book's columns, in sheet order.</summary>
    public static readonly IReadOnlyList<BiColumn> Account =
    [
        new BiColumn("EntryType", BiKind.Text, 16, "Required", "Entry", "Kind of entry", "one of the entry types", ["type", "voucher type", "entry type", "transaction type"]),
        new BiColumn("VoucherNo", BiKind.Text, 60, "Required", "Entry", "Voucher number", "", ["voucher no", "vch no", "document no"]),
        new BiColumn("VoucherDate", BiKind.Date, 0, "Required", "Entry", "Voucher date", "BUDGET: first day of the month", ["date", "voucher date", "vch date"]),
        new BiColumn("LineNo", BiKind.Integer, 0, "Recommended", "Entry", "Line inside the voucher", "starts at 1", ["line", "sr no", "s no", "sl no", "serial"]),
        new BiColumn("DocStatus", BiKind.Text, 20, "Optional", "Entry", "Draft, Posted or Cancelled", "empty means Posted", ["status"]),
        new BiColumn("LedgerCode", BiKind.Text, 60, "Optional", "Ledger", "Ledger code", "", []),
        new BiColumn("LedgerName", BiKind.Text, 200, "Required", "Ledger", "Ledger name", "BUDGET: Revenue, GrossProfit or Purchases", ["ledger", "account", "account name", "particulars", "account head"]),
        new BiColumn("LedgerGroup", BiKind.Text, 150, "Recommended", "Ledger", "Group of the ledger", "Sundry Debtors", ["group", "under", "account group"]),
        new BiColumn("ParentGroup", BiKind.Text, 150, "Optional", "Ledger", "Group above it", "", ["primary group"]),
        new BiColumn("Nature", BiKind.Text, 10, "Recommended", "Ledger", "Asset, Liability, Equity, Income or Expense", "", []),
        new BiColumn("CashBankType", BiKind.Text, 4, "Optional", "Ledger", "CASH or BANK for money ledgers", "CASH, BANK or empty", []),
        new BiColumn("Debit", BiKind.Number, 0, "Required", "Ledger", "Debit amount", "one of Debit or Credit", ["dr", "debit amount", "dr amount"]),
        new BiColumn("Credit", BiKind.Number, 0, "Required", "Ledger", "Credit amount", "voucher must balance", ["cr", "credit amount", "cr amount"]),
        new BiColumn("PartyName", BiKind.Text, 200, "Recommended", "Party and bill", "Debtor or creditor", "", ["party", "customer", "customer name", "buyer", "vendor", "vendor name", "supplier", "supplier name", "account name", "particulars"]),
        new BiColumn("PartyGSTIN", BiKind.Text, 15, "Optional", "Party and bill", "GST number", "", ["gstin", "gst no", "gstin uin", "tax number"]),
        new BiColumn("BillNo", BiKind.Text, 60, "Recommended", "Party and bill", "Bill this amount belongs to", "", ["bill ref", "ref bill", "against bill"]),
        new BiColumn("BillDate", BiKind.Date, 0, "Optional", "Party and bill", "Date of that bill", "", []),
        new BiColumn("DueDate", BiKind.Date, 0, "Optional", "Party and bill", "Due date of that bill", "", ["due on"]),
        new BiColumn("BillAmount", BiKind.Number, 0, "Optional", "Party and bill", "Value of that bill", "", []),
        new BiColumn("Branch", BiKind.Text, 100, "Optional", "Other", "Branch", "", []),
        new BiColumn("CostCentre", BiKind.Text, 100, "Optional", "Other", "Cost centre", "", ["cost center"]),
        new BiColumn("PaymentMode", BiKind.Text, 40, "Optional", "Other", "Cash, cheque, UPI", "", ["payment type", "mode of payment"]),
        new BiColumn("BankName", BiKind.Text, 150, "Optional", "Other", "Bank", "", ["bank"]),
        new BiColumn("InstrumentNo", BiKind.Text, 60, "Optional", "Other", "Cheque or UTR number", "", ["cheque no", "utr", "instrument no"]),
        new BiColumn("InstrumentDate", BiKind.Date, 0, "Optional", "Other", "Cheque date", "", []),
        new BiColumn("ClearedDate", BiKind.Date, 0, "Optional", "Other", "Date the bank cleared it", "empty: not cleared", []),
        new BiColumn("Narration", BiKind.Text, 500, "Optional", "Other", "Narration", "", ["remarks", "notes", "comment"]),
    ];

    /// <summary>The row types the bill book accepts.</summary>
    public static readonly IReadOnlyList<string> RowTypes =
    [
        "SALE", "SALE_RETURN", "PURCHASE", "PURCHASE_RETURN", "SALE_CREDIT_NOTE", "SALE_DEBIT_NOTE",
        "PURCHASE_CREDIT_NOTE", "PURCHASE_DEBIT_NOTE", "OPENING_STOCK", "STOCK_IN", "STOCK_OUT", "TRANSFER",
        "SALES_ORDER", "PURCHASE_ORDER", "GOODS_RECEIPT", "QUOTATION", "TARGET", "ITEM_INFO", "PARTY_INFO",
    ];

    /// <summary>The entry types the day book accepts.</summary>
    public static readonly IReadOnlyList<string> EntryTypes =
    [
        "OPENING", "SALE", "PURCHASE", "RECEIPT", "PAYMENT", "JOURNAL", "CONTRA", "CREDIT_NOTE", "DEBIT_NOTE", "BUDGET",
    ];
}
