/*
 * Holds the input for creating a purchase invoice as an immutable record: header fields, tax
 * totals and line requests, each set once by an object initializer.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Record equality compares property values, but the line lists compare by reference, so separate
/// lists with equal contents give unequal requests.
/// </summary>
public sealed record CreatePurchaseInvoiceRequest
{
    public int? BranchId { get; init; }

    public int? FinancialYearId { get; init; }

    public string? DocumentNo { get; init; }

    /// <summary>
    /// Omitted non-nullable fields like this, VendorId and ExchangeRate take their type's default
    /// value; nothing here rejects them.
    /// </summary>
    public DateOnly DocumentDate { get; init; }

    public string? VendorInvoiceNo { get; init; }

    public DateOnly? VendorInvoiceDate { get; init; }

    public int VendorId { get; init; }

    public int? VendorAddressId { get; init; }

    public int? PurchaseOrderId { get; init; }

    public int? PurchaseReceiptId { get; init; }

    public int? PlaceOfSupplyStateId { get; init; }

    public bool IsIntraState { get; init; }

    public bool IsReverseCharge { get; init; }

    public int? CurrencyId { get; init; }

    public decimal ExchangeRate { get; init; }

    public int? PaymentTermId { get; init; }

    public DateOnly? DueDate { get; init; }

    public decimal SubTotal { get; init; }

    public decimal DiscountAmount { get; init; }

    public decimal TaxableAmount { get; init; }

    public decimal TotalCgst { get; init; }

    public decimal TotalSgst { get; init; }

    public decimal TotalIgst { get; init; }

    public decimal TotalCess { get; init; }

    /// <summary>
    /// Stored as supplied; not derived from the four tax totals above.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    public decimal TotalCharges { get; init; }

    public decimal RoundOff { get; init; }

    public decimal GrandTotal { get; init; }

    public bool IsItcEligible { get; init; }

    public decimal ItcClaimAmount { get; init; }

    public string? DocumentStatus { get; init; }

    public string? Notes { get; init; }

    public IReadOnlyList<CreatePurchaseInvoiceLineRequest>? Lines { get; init; }

    /// <summary>
    /// Same element type as Lines; both are optional, and the record does not relate them.
    /// </summary>
    public IReadOnlyList<CreatePurchaseInvoiceLineRequest>? LineItems { get; init; }

    public bool IsActive { get; init; }

    public string? Remarks { get; init; }
}
