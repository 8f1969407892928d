/*
 * Declares the billing app's database rows and the fixed names some of their text columns take.
 * Most rows carry an int Id. Shared records also get a SyncId, made from a new GUID in its
 * 32-digit form without hyphens, and a UTC CreatedOn set when the object is built. Status, kind
 * and type columns are stored as text. The constant classes and enums at the end give their
 * values, so an enum's names must stay equal to the strings stored beside it. Invoices own their
 * lines through Lines, and money entries own their allocations through Allocations.
 */
namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>The one shop this database belongs to.</summary>
public sealed class Company
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    public string CompanyName { get; set; } = "";
    /// <summary>One of <see cref="Model.Pos.PosBillTypes.All"/>.</summary>
    public string BillType { get; set; } = Model.Pos.PosBillTypes.TaxInvoice;
    public string? Gstin { get; set; }
    public int? StateId { get; set; }
    public string? Phone { get; set; }
    public string? AddressLine1 { get; set; }
    public string? City { get; set; }
    public string? PinCode { get; set; }
    /// <summary>
    /// The clock value is only the default for a new object; a row loaded from the database gets
    /// its stored value in its place.
    /// </summary>
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
}

/// <summary>An item that is sold and bought.</summary>
public sealed class Product
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    public string ProductCode { get; set; } = "";
    public string ProductName { get; set; } = "";
    public string? Barcode { get; set; }
    public string? Unit { get; set; }
    public string? HsnCode { get; set; }
    public decimal GstPercent { get; set; }
    public decimal SalesPrice { get; set; }
    /// <summary>The pre-tax rate of the latest purchase; null until one is booked.</summary>
    public decimal? CostPrice { get; set; }
    public decimal OpeningStock { get; set; }
    /// <summary>
    /// StockTracked, IsActive and IsDeleted are separate flags, so a product can be inactive
    /// without being deleted.
    /// </summary>
    public bool StockTracked { get; set; } = true;
    public bool IsActive { get; set; } = true;
    public bool IsDeleted { get; set; }
    public DateTime? DeletedOn { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
}

/// <summary>Someone the shop sells to; CASH is the walk-in register.</summary>
public sealed class Customer
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Left empty for a new customer; CustomerService.SaveAsync fills it with the next CUS code.
    /// </summary>
    public string CustomerCode { get; set; } = "";
    /// <summary>
    /// SaveAsync trims this and refuses an empty value.
    /// </summary>
    public string LegalName { get; set; } = "";
    public string? Phone { get; set; }
    /// <summary>
    /// Null when the customer has none. When set, SaveAsync stores it upper-case and rejects an
    /// invalid one.
    /// </summary>
    public string? Gstin { get; set; }
    public string? Address { get; set; }
    public int? StateId { get; set; }
    /// <summary>
    /// Soft delete: the row stays, and CustomerService.SearchAsync leaves it out.
    /// </summary>
    public bool IsDeleted { get; set; }
    public DateTime? DeletedOn { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
}

/// <summary>Someone the shop buys from.</summary>
public sealed class Vendor
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    public string VendorCode { get; set; } = "";
    public string LegalName { get; set; } = "";
    public string? Phone { get; set; }
    public string? Gstin { get; set; }
    public string? Address { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime? DeletedOn { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
}

/// <summary>A bill.</summary>
public sealed class SalesInvoice
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    public string DocumentNo { get; set; } = "";
    /// <summary>
    /// DocumentDate holds the date alone, while BilledAt holds date and time.
    /// </summary>
    public DateOnly DocumentDate { get; set; }
    public DateTime BilledAt { get; set; }
    public string DocumentType { get; set; } = "";
    /// <summary>Posted or Cancelled.</summary>
    public string DocumentStatus { get; set; } = "Posted";
    public int CustomerId { get; set; }
    /// <summary>
    /// null! only silences the nullable warning; the property stays null until a customer is
    /// assigned or loaded with the bill.
    /// </summary>
    public Customer Customer { get; set; } = null!;
    public string? GuestName { get; set; }
    public string? GuestPhone { get; set; }
    /// <summary>
    /// Under GST an intra-state sale carries CGST and SGST and an inter-state one IGST, which is
    /// why the totals and lines keep all three amounts.
    /// </summary>
    public bool IsIntraState { get; set; }
    public bool PricesIncludeTax { get; set; }
    public decimal SubTotal { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TotalCgst { get; set; }
    public decimal TotalSgst { get; set; }
    public decimal TotalIgst { get; set; }
    public decimal TotalTaxAmount { get; set; }
    public decimal RoundOff { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }
    /// <summary>
    /// What is still due on the bill. CustomerService.DeleteAsync refuses to delete a customer who
    /// has a posted bill with a balance above zero.
    /// </summary>
    public decimal BalanceAmount { get; set; }
    public string PaymentMode { get; set; } = "Cash";
    public string ClientRequestId { get; set; } = "";
    /// <summary>
    /// Starts at zero for a new bill.
    /// </summary>
    public int PrintCount { get; set; }
    public string? Remarks { get; set; }
    public DateTime? CancelledOn { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
    /// <summary>
    /// Starts as an empty list, so lines can be added to a new bill without a null check.
    /// </summary>
    public List<SalesInvoiceLine> Lines { get; set; } = [];
}

public sealed class SalesInvoiceLine
{
    public int Id { get; set; }
    public int SalesInvoiceId { get; set; }
    /// <summary>
    /// Holds the line's position, for ordering lines without relying on their ids.
    /// </summary>
    public int SortOrder { get; set; }
    public int ProductId { get; set; }
    public string Description { get; set; } = "";
    public string? Unit { get; set; }
    public string? HsnCode { get; set; }
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
    public decimal GrossAmount { get; set; }
    public decimal DiscountAmount { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TaxPercentage { get; set; }
    public decimal CgstAmount { get; set; }
    public decimal SgstAmount { get; set; }
    public decimal IgstAmount { get; set; }
    public decimal NetAmount { get; set; }
}

/// <summary>A vendor's bill booked as a purchase.</summary>
public sealed class PurchaseInvoice
{
    public int Id { get; set; }
    public string SyncId { get; set; } = Guid.NewGuid().ToString("N");
    public string DocumentNo { get; set; } = "";
    public DateOnly DocumentDate { get; set; }
    /// <summary>Posted or Cancelled.</summary>
    public string DocumentStatus { get; set; } = "Posted";
    public int VendorId { get; set; }
    public Vendor Vendor { get; set; } = null!;
    public string? VendorInvoiceNo { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TotalTaxAmount { get; set; }
    public decimal RoundOff { get; set; }
    public decimal GrandTotal { get; set; }
    public decimal PaidAmount { get; set; }
    public decimal BalanceAmount { get; set; }
    public string PaymentMode { get; set; } = "Cash";
    public string ClientRequestId { get; set; } = "";
    public string? Remarks { get; set; }
    public DateTime? CancelledOn { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
    public List<PurchaseInvoiceLine> Lines { get; set; } = [];
}

public sealed class PurchaseInvoiceLine
{
    public int Id { get; set; }
    public int PurchaseInvoiceId { get; set; }
    public int SortOrder { get; set; }
    public int ProductId { get; set; }
    public string Description { get; set; } = "";
    public decimal Quantity { get; set; }
    public decimal Rate { get; set; }
    public decimal TaxPercentage { get; set; }
    public decimal TaxableAmount { get; set; }
    public decimal TaxAmount { get; set; }
    public decimal NetAmount { get; set; }
}

/// <summary>One movement of stock: sales negative, purchases positive.</summary>
public sealed class StockTransaction
{
    public int Id { get; set; }
    public int ProductId { get; set; }
    /// <summary>One of <see cref="StockTransactionType"/>.</summary>
    public string TransactionType { get; set; } = "";
    public DateOnly TransactionDate { get; set; }
    public int ReferenceDocumentId { get; set; }
    public decimal Quantity { get; set; }
    public bool IsDeleted { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
}

/// <summary>The last number issued under a prefix in one financial year.</summary>
public sealed class NumberSeries
{
    public int Id { get; set; }
    public string Prefix { get; set; } = "";
    /// <summary>
    /// A series is identified by Prefix and FinancialYear together, so numbering under one prefix
    /// is kept separately for each year.
    /// </summary>
    public string FinancialYear { get; set; } = "";
    public int LastNumber { get; set; }
}

/// <summary>A named value: settings, the draft, the UPI set-up and the like.</summary>
public sealed class AppValue
{
    public string Key { get; set; } = "";
    /// <summary>
    /// May be null, so a key can be present without a value.
    /// </summary>
    public string? Value { get; set; }
}

/// <summary>Money received from a customer or paid to a vendor.</summary>
public sealed class MoneyEntry
{
    public int Id { get; set; }
    /// <summary>Receipt or Payment.</summary>
    public string Kind { get; set; } = "";
    /// <summary>The customer (Receipt) or the vendor (Payment).</summary>
    public int PartyId { get; set; }
    public DateOnly EntryDate { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// Defaults to Cash, as the invoices' PaymentMode does.
    /// </summary>
    public string Mode { get; set; } = "Cash";
    public string? InstrumentNo { get; set; }
    /// <summary>
    /// Cancellation is a flag on the row; the entry is not removed.
    /// </summary>
    public bool IsCancelled { get; set; }
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
    public DateTime? ModifiedOn { get; set; }
    public List<MoneyAllocation> Allocations { get; set; } = [];
}

/// <summary>The part of a money entry set against one invoice.</summary>
public sealed class MoneyAllocation
{
    public int Id { get; set; }
    public int MoneyEntryId { get; set; }
    public int InvoiceId { get; set; }
    /// <summary>
    /// The share of the entry applied to InvoiceId. One entry can have several allocations, one per
    /// invoice.
    /// </summary>
    public decimal Amount { get; set; }
}

/// <summary>A line on the Health page's list of what the app did.</summary>
public sealed class ActivityLog
{
    public int Id { get; set; }
    /// <summary>
    /// Defaults to the UTC time the object is created.
    /// </summary>
    public DateTime At { get; set; } = DateTime.UtcNow;
    public string Level { get; set; } = "";
    public string Area { get; set; } = "";
    public string Message { get; set; } = "";
}

/// <summary>The values <c>DocumentStatus</c> takes.</summary>
public static class DocumentStatus
{
    /// <summary>
    /// The same text SalesInvoice and PurchaseInvoice default to, and the value
    /// CustomerService.DeleteAsync compares against.
    /// </summary>
    public const string Posted = "Posted";
    public const string Cancelled = "Cancelled";
}

/// <summary>The states of a bill, stored by name in <c>DocumentStatus</c>.</summary>
public enum BillStatus { Posted, Cancelled }

/// <summary>The kinds of money entry, as <see cref="MoneyService"/> names them.</summary>
public static class VoucherType
{
    /// <summary>
    /// Tied to MoneyService's constants, so MoneyEntry.Kind holds the same text whichever name is
    /// used.
    /// </summary>
    public const string Receipt = MoneyService.Receipt;
    public const string Payment = MoneyService.Payment;
}

/// <summary>Which way money moves, stored by name in <c>MoneyEntry.Kind</c>.</summary>
public enum MoveKind { Receipt, Payment }

/// <summary>The kinds of stock movement, stored by name.</summary>
public enum StockTransactionType { Sale, SaleCancel, Purchase, PurchaseCancel }
