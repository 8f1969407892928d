/*
 * Turns a cycle-board snapshot into the counts and to-do items the business screens show. It holds
 * three fixed flows, sales, purchases and month-end, whose steps each list the cycle keys they
 * count. Index must run first: it flattens the response into one map by step key, and Waiting and
 * Tasks both read that map. Waiting sums the counts of a step's keys, treating a missing key as
 * zero. Tasks walks the urgent list in its set order and keeps only items that have work waiting
 * and that the user has the right to act on.
 */
using GalvoTro.Accounting.Model.DTOs.Dashboard;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

/// <summary>
/// What a business DOES, not the program. These are the things people came
/// to do, in the order they happen. Every step points at rows the desk already
/// owns, so counts are live.
/// </summary>
public static class FlowCatalog
{
    /// <summary>
    /// Dispatch lists no cycle keys, so Waiting always gives it zero; Get paid adds the collect and
    /// allocate-in counts, the second of which exists only because Index renames allocate.
    /// </summary>
    public static readonly Flow Sales = new(
        "sales", "Sell and collect", "Quote to money in hand", "file-text",
        [
            new FlowStep("Quotation", "Send the price to the customer", "file-text", "/doc/sales-quotation", "sales", ["quote", "accepted"], "/doc/sales-quotation/new", "New quote"),
            new FlowStep("Sales order", "Confirm what the customer ordered", "clipboard", "/doc/sales-order", "sales", ["order"], "/doc/sales-order/new", "New order"),
            new FlowStep("Dispatch", "Send the goods with a challan", "truck", "/logistics/dispatch", "sales", [], null, null),
            new FlowStep("Invoice", "Bill it and post to the books", "receipt", "/doc/sales-invoice", "sales", ["invoice"], "/doc/sales-invoice/new", "New invoice"),
            new FlowStep("Get paid", "Record the receipt and match it", "dollar", "/payments", "payments", ["collect", "allocate-in"], "/payments/new?dir=Inward", "Receive"),
        ]);

    /// <summary>
    /// Purchase order counts nothing itself, while Receive goods reads the "po" key, so open orders
    /// show up at the receiving step.
    /// </summary>
    public static readonly Flow Purchases = new(
        "purchases", "Buy and pay", "Vendor quote to payment", "cart",
        [
            new FlowStep("Ask vendors", "Request prices and compare", "clipboard", "/rfqs", "purchases", ["rfq"], "/rfq/new", "New RFQ"),
            new FlowStep("Vendor quote", "Note the prices received", "file-text", "/doc/vendor-quotation", "purchases", ["compare"], "/doc/vendor-quotation/new", "New quote"),
            new FlowStep("Purchase order", "Order from the chosen vendor", "clipboard", "/doc/purchase-order", "purchases", [], "/doc/purchase-order/new", "New order"),
            new FlowStep("Receive goods", "Check what arrived", "truck", "/logistics/receipt", "purchases", ["po"], null, null),
            new FlowStep("Vendor bill", "Enter or scan the bill and post it", "receipt", "/doc/purchase-invoice", "purchases", ["bill"], "/doc/purchase-invoice/new", "New bill"),
            new FlowStep("Pay", "Pay what is due and match it", "send", "/payments", "payments", ["pay", "allocate-out"], "/payments/new?dir=Outward", "Pay"),
        ]);

    /// <summary>
    /// The m-sales, m-bills and m-pay keys appear only here and not in the urgent list, so they
    /// show as step counts but never become tasks; Read reports has no keys and always counts zero.
    /// </summary>
    public static readonly Flow MonthEnd = new(
        "month-end", "Month-end close", "Clear each check, then read reports", "calendar",
        [
            new FlowStep("Post sales", "No sales invoice left unposted", "receipt", "/doc/sales-invoice", "sales", ["m-sales"], null, null),
            new FlowStep("Post bills", "No purchase bill left unposted", "receipt", "/doc/purchase-invoice", "purchases", ["m-bills"], null, null),
            new FlowStep("Post money", "Receipts and payments posted", "wallet", "/payments", "payments", ["m-pay"], null, null),
            new FlowStep("Vouchers", "Journal and transfers posted", "book", "/vouchers", "ledger", ["m-vch"], "/vouchers/new/journal", "Journal"),
            new FlowStep("Match bank", "Reconcile the bank statement", "bank", "/banking/reconcile", "banking", ["m-bank"], null, null),
            new FlowStep("Read reports", "Profit, balance sheet and GST", "bar-chart", "/reports", "reports", [], null, null),
        ]);

    /// <summary>
    /// Static fields are set up in the order they are written, so this must stay below the three
    /// flows or it would hold nulls.
    /// </summary>
    public static readonly Flow[] All = [Sales, Purchases, MonthEnd];

    /// <summary>
    /// The urgent things a person may be asked to do, in the order money is
    /// lost by leaving them.
    /// </summary>
    static readonly (string Cycle, string Title, string Icon, string Route, string Right, string Tab)[] Priority =
    {
        ("collect", "Collect overdue money", "dollar", "/payments/new?dir=Inward", "payments", "Record receipt"),
        ("pay", "Pay bills due this week", "send", "/payments/new?dir=Outward", "payments", "Make payment"),
        ("order", "Deliver and bill orders", "truck", "/doc/sales-order", "sales", "Open orders"),
        ("po", "Receive goods ordered", "package", "/logistics/receipt", "purchases", "Receive goods"),
        ("accepted", "Turn accepted quotes into orders", "check-circle", "/doc/sales-quotation", "sales", "Open quotes"),
        ("invoice", "Post sales invoices", "receipt", "/doc/sales-invoice", "sales", "Open invoices"),
        ("bill", "Post purchase bills", "receipt", "/doc/purchase-invoice", "purchases", "Open bills"),
        ("quote", "Follow up quotations", "file-text", "/doc/sales-quotation", "sales", "Open quotes"),
        ("compare", "Decide on vendor quotes", "clipboard", "/doc/vendor-quotation", "purchases", "Compare"),
        ("rfq", "Finish vendor enquiries", "clipboard", "/rfqs", "purchases", "Open RFQs"),
        ("allocate-in", "Match receipts to invoices", "repeat", "/payments", "payments", "Open receipts"),
        ("allocate-out", "Match payments to bills", "repeat", "/payments", "payments", "Open payments"),
        ("m-vch", "Post vouchers", "book", "/vouchers", "ledger", "Open vouchers"),
        ("m-bank", "Match last month's bank entries", "bank", "/banking/reconcile", "banking", "Reconcile"),
    };

    /// <summary>One snapshot of the cycle board by step key.</summary>
    public static Dictionary<string, CycleStep> Index(CyclesResponse? data)
    {
        // Keys are set through the indexer, so a step key repeated in the response overwrites the
        // earlier one instead of throwing, and the last one wins.
        var map = new Dictionary<string, CycleStep>();
        // Null data or a null cycle list gives an empty map. For example, allocate under
        // order-to-cash becomes allocate-in, and allocate under any other cycle key becomes
        // allocate-out.
        foreach (var c in data?.Cycles ?? [])
            foreach (var s in c.Steps)
                // Allocate lives in both cycles, and they mean opposite things.
                map[s.Key == "allocate" ? (c.Key == "order-to-cash" ? "allocate-in" : "allocate-out") : s.Key] = s;
        // Callers build this once and pass it to Waiting and Tasks, so both read the same
        // snapshot.
        return map;
    }

    /// <summary>How many things are waiting at one step.</summary>
    public static int Waiting(FlowStep step, Dictionary<string, CycleStep> index)
        => step.Cycle.Sum(k => index.TryGetValue(k, out var s) ? s.Count : 0);

    /// <summary>
    /// An item is dropped when its key is missing or its count is zero. Routes containing "/new"
    /// need the create right; for example, collect needs CanCreate("payments"), while order, at
    /// /doc/sales-order, needs only Can("sales"). The hint, count and amount come from the matching
    /// board step.
    /// </summary>
    public static List<NextTask> Tasks(Dictionary<string, CycleStep> index, AccessService access)
        => Priority
            .Where(p => index.TryGetValue(p.Cycle, out var s) && s.Count > 0
                && (p.Route.Contains("/new", StringComparison.Ordinal) ? access.CanCreate(p.Right) : access.Can(p.Right)))
            .Select(p => new NextTask(p.Title, index[p.Cycle].Hint, p.Icon, p.Route, index[p.Cycle].Count, index[p.Cycle].Amount, p.Tab))
            .ToList();
}
