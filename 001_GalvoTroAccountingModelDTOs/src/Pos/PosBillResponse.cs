/*
 * Two immutable records describe a saved POS bill: PosBillResponse carries the full receipt, and
 * PosBillListItem carries a short row for a history grid. Both use init-only properties, so values
 * are set only in an object initializer or a with-expression. Neither record computes or checks
 * anything.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>Saved POS bill (receipt) with line items.</summary>
public sealed record PosBillResponse
{
    public int PosBillId { get; init; }
    public int SalesInvoiceId { get; init; }
    public string BillNo { get; init; } = "";
    public DateTime BillDate { get; init; }
    public string Status { get; init; } = "";

    /// <summary>
    /// If the creator does not set BillType, it reads "TaxInvoice".
    /// </summary>
    public string BillType { get; init; } = "TaxInvoice";
    public string? UpiId { get; init; }
    public string? UpiName { get; init; }
    /// <summary>
    /// This property is nullable but starts as "", so readers may see either "" or null.
    /// CompanyName, CustomerName and the list item's CustomerName behave the same way.
    /// </summary>
    public string? CounterCode { get; init; } = "";
    public string? CashierName { get; init; }
    public string? CompanyName { get; init; } = "";
    public string? CompanyAddress { get; init; }
    public string? CompanyPhone { get; init; }
    public string? CompanyGstin { get; init; }
    public string? CompanyState { get; init; }

    public int CustomerId { get; init; }
    public string? CustomerName { get; init; } = "";
    public string? CustomerPhone { get; init; }
    public string? CustomerGstin { get; init; }
    public string? CustomerAddress { get; init; }
    public bool IsWalkIn { get; init; }
    /// <summary>
    /// Defaults to an empty array, so an unset list is empty rather than null. Record equality
    /// compares this reference, not the items, and Payments works the same way.
    /// </summary>
    public IReadOnlyList<PosReceiptLine> Lines { get; init; } = Array.Empty<PosReceiptLine>();

    /// <summary>
    /// These totals are stored as given, and nothing here keeps them consistent with each other or
    /// with Lines.
    /// </summary>
    public decimal SubTotal  { get; init; }
    public decimal Discount  { get; init; }
    public decimal Taxable   { get; init; }
    public decimal Cgst      { get; init; }
    public decimal Sgst      { get; init; }
    public decimal Igst      { get; init; }
    public decimal Cess      { get; init; }
    public decimal TotalTax  { get; init; }
    public decimal RoundOff  { get; init; }
    public decimal GrandTotal { get; init; }

    public decimal PaidAmount    { get; init; }
    public decimal CreditAmount  { get; init; }
    public decimal CashTendered  { get; init; }
    public decimal ChangeReturned { get; init; }

    public decimal ReturnedAmount { get; init; }
    public string? VoidReason { get; init; }

    public IReadOnlyList<PosReceiptPayment> Payments { get; init; } = Array.Empty<PosReceiptPayment>();
}

/// <summary>Lightweight row for the bill history grid.</summary>
public sealed record PosBillListItem
{
    /// <summary>
    /// These properties reuse the names and types of PosBillResponse's header fields, but no
    /// mapping between the two records is defined here.
    /// </summary>
    public int PosBillId { get; init; }
    public string BillNo { get; init; } = "";
    public DateTime BillDate { get; init; }
    public string? CustomerName { get; init; } = "";
    public decimal GrandTotal { get; init; }
    public string Status { get; init; } = "";
}
