/*
 * Immutable request for updating a purchase invoice, carrying header identifiers, vendor and
 * supply details, totals, status strings, line collections and a row-version byte array. It does
 * no calculation or validation, so every total arrives exactly as the caller supplies it.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// As a record, two instances are equal when all property values match, but the list and byte-array
/// properties compare by reference, not by content.
/// </summary>
public sealed record UpdatePurchaseInvoiceRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    /// <summary>
    /// Non-nullable, so an omitted value stays DateOnly.MinValue rather than null, just as VendorId
    /// and ExchangeRate stay zero.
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
    public decimal TotalTaxAmount { get; init; }
    public decimal TotalCharges { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    public decimal PaidAmount { get; init; }
    public decimal BalanceAmount { get; init; }
    public bool IsItcEligible { get; init; }
    public decimal ItcClaimAmount { get; init; }
    /// <summary>
    /// These status strings have no initializer, so any left unset is null at runtime.
    /// </summary>
    public string DocumentStatus { get; init; }
    public string WorkflowStatus { get; init; }
    public string ApprovalStatus { get; init; }
    public string PostingStatus { get; init; }
    public string SettlementStatus { get; init; }
    public string TaxStatus { get; init; }
    public string? Notes { get; init; }
    /// <summary>
    /// Lines and LineItems both reuse the create-line request type.
    /// </summary>
    public IReadOnlyList<CreatePurchaseInvoiceLineRequest> Lines { get; init; }
    public IReadOnlyList<CreatePurchaseInvoiceLineRequest> LineItems { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public byte[] RowVersion { get; init; }
}
