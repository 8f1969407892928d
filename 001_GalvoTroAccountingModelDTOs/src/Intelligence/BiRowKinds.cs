/*
 * Lists the row kinds recognised in uploaded data, split by table: business kinds each carry a
 * short meaning, and account kinds are bare names.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public static class BiRowKinds
{
    /// <summary>
    /// These pair with the Business table in the (table, kind) set that Missing checks. SALE and
    /// PURCHASE also appear under Account, so only the table tells those rows apart.
    /// </summary>
    public static readonly IReadOnlyList<(string Kind, string Meaning)> Business =
    [
        ("SALE", "Sales bill line"),
        ("SALE_RETURN", "Goods returned by a customer"),
        ("PURCHASE", "Purchase bill line"),
        ("PURCHASE_RETURN", "Goods returned to a vendor"),
        ("SALE_CREDIT_NOTE", "Value given back to a customer without goods"),
        ("SALE_DEBIT_NOTE", "Extra value charged to a customer"),
        ("PURCHASE_CREDIT_NOTE", "Value taken off a vendor bill without goods"),
        ("PURCHASE_DEBIT_NOTE", "Extra value on a vendor bill"),
        ("OPENING_STOCK", "Stock held when the data begins"),
        ("STOCK_IN", "Other receipt: adjustment, production, found"),
        ("STOCK_OUT", "Other issue: adjustment, consumption, damage"),
        ("TRANSFER", "Move from Warehouse to ToWarehouse"),
        ("SALES_ORDER", "Customer order line"),
        ("PURCHASE_ORDER", "Order placed on a vendor"),
        ("GOODS_RECEIPT", "Goods received against an order, before the bill"),
        ("QUOTATION", "Quotation line"),
        ("TARGET", "Sales or profit target of a month"),
        ("ITEM_INFO", "Item details without any bill"),
        ("PARTY_INFO", "Party details without any bill"),
    ];

    /// <summary>
    /// Names only, with no meanings. BUDGET matches the budget-vs-actual need, whose LedgerName
    /// column sends it to the Account table.
    /// </summary>
    public static readonly IReadOnlyList<string> Account =
        ["OPENING", "SALE", "PURCHASE", "RECEIPT", "PAYMENT", "JOURNAL", "CONTRA",
         "CREDIT_NOTE", "DEBIT_NOTE", "BUDGET"];
}
