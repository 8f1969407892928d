/*
 * Carries the values a caller supplies to change a purchase credit note, as an immutable record
 * whose properties can be set only in object initializers.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Request to update a purchase credit note.
/// </summary>
public sealed record UpdatePurchaseCreditNoteRequest
{
    public int? BranchId                        { get; init; }
    public int? FinancialYearId                 { get; init; }
    public string? DocumentNo                   { get; init; }
    /// <summary>
    /// Value-type fields like this date, VendorId and IsIntraState cannot be null, so an omitted
    /// one arrives as its default (minimum date, zero, false).
    /// </summary>
    public DateOnly DocumentDate                { get; init; }
    public int VendorId                         { get; init; }
    public int? OriginalInvoiceId               { get; init; }
    public string? OriginalInvoiceNo            { get; init; }
    /// <summary>
    /// The null-forgiving initializer only silences warnings; Reason, DocumentStatus and RowVersion
    /// stay null unless the caller sets them.
    /// </summary>
    public string Reason                        { get; init; } = null!;
    public bool? GoodsReturned                  { get; init; }
    public int? PlaceOfSupplyStateId            { get; init; }
    public bool IsIntraState                    { get; init; }
    /// <summary>
    /// These amounts are stored as given; the record computes nothing and never checks that they
    /// sum to GrandTotal.
    /// </summary>
    public decimal SubTotal                     { get; init; }
    public decimal DiscountAmount               { get; init; }
    public decimal TaxableAmount                { get; init; }
    public decimal TotalCgst                    { get; init; }
    public decimal TotalSgst                    { get; init; }
    public decimal TotalIgst                    { get; init; }
    public decimal TotalCess                    { get; init; }
    public decimal TotalTaxAmount               { get; init; }
    public decimal RoundOff                     { get; init; }
    public decimal GrandTotal                   { get; init; }
    public string DocumentStatus                { get; init; } = null!;
    public string? PostingStatus                { get; init; }
    public decimal TotalCharges                 { get; init; }
    public string? Notes                        { get; init; }
    public string? TermsAndConditions           { get; init; }
    public bool IsActive                        { get; init; }
    public string? Remarks                      { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two requests holding equal bytes in
    /// separate arrays are unequal.
    /// </summary>
    public byte[] RowVersion                    { get; init; } = null!;
}
