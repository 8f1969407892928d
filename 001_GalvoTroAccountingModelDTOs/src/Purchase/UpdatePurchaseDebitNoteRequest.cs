/*
 * Holds the values for updating a purchase debit note in one immutable record: document identity,
 * vendor, original invoice link, tax totals split into CGST, SGST, IGST and cess, amounts,
 * statuses, notes and a row version, with no checks or calculations.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Init-only properties are set once at creation; copies with changes use "with" expressions.
/// </summary>
public sealed record UpdatePurchaseDebitNoteRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int VendorId { get; init; }
    public int? OriginalInvoiceId { get; init; }
    public string? OriginalInvoiceNo { get; init; }
    public string? Reason { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public bool IsIntraState { get; init; }
    public decimal SubTotal { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalCgst { get; init; }
    public decimal TotalSgst { get; init; }
    public decimal TotalIgst { get; init; }
    public decimal TotalCess { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    public string? DocumentStatus { get; init; }
    public string? PostingStatus { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TotalCharges { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, not by its bytes.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
