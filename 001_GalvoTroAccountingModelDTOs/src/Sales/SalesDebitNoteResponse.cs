/*
 * Immutable record carrying one sales debit note back to callers: header identity, customer, an
 * optional original-invoice reference, tax and amount totals, five status strings, its lines and a
 * byte-array row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesDebitNoteResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// Assigning null! only silences the nullable warning, so if an object initializer leaves this
    /// property out, it is null at run time.
    /// </summary>
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }
    public int CustomerId { get; init; }
    public string CustomerName { get; init; } = null!;
    /// <summary>
    /// The invoice id, number and date are separate nullable values, so a note may carry any of
    /// them without the others.
    /// </summary>
    public int? OriginalInvoiceId { get; init; }
    public string? OriginalInvoiceNo { get; init; }
    public DateOnly? OriginalInvoiceDate { get; init; }
    public string? Reason { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }
    public bool IsIntraState { get; init; }
    public decimal SubTotal { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalCgst { get; init; }
    public decimal TotalSgst { get; init; }
    public decimal TotalIgst { get; init; }
    public decimal TotalCess { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    /// <summary>
    /// Each status is a free string rather than an enum, so the record accepts any value.
    /// </summary>
    public string DocumentStatus { get; init; } = null!;
    public string WorkflowStatus { get; init; } = null!;
    public string PostingStatus { get; init; } = null!;
    public string SettlementStatus { get; init; } = null!;
    public string ApprovalStatus { get; init; } = null!;
    public decimal TotalCharges { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    public IReadOnlyList<SalesDebitNoteLineResponse> Lines { get; init; } = null!;
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Record equality compares this array and Lines by reference, so two responses with equal
    /// contents but separate instances are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
