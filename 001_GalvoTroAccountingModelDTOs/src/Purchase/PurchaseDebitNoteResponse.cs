/*
 * Returns one purchase debit note as an immutable record: its header, vendor and source invoice
 * references, place of supply, tax and charge totals, four status strings and its lines.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Response DTO for a fully loaded Purchase Debit Note document including lines.
/// </summary>
public sealed record PurchaseDebitNoteResponse
{
    /// <summary>
    /// The null! initializer only quiets the compiler's nullable warning, so whoever builds the
    /// record must set the lines or readers will see null.
    /// </summary>
    public IReadOnlyList<PurchaseDebitNoteLineResponse> Lines { get; init; } = null!;

    public int Id { get; init; }

    public int CompanyId { get; init; }

    public int? BranchId { get; init; }

    public int? FinancialYearId { get; init; }

    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public int VendorId { get; init; }

    public string VendorName { get; init; } = null!;

    public int? OriginalInvoiceId { get; init; }

    public string? OriginalInvoiceNo { get; init; }

    public string? Reason { get; init; }

    public int? PlaceOfSupplyStateId { get; init; }

    public string? PlaceOfSupplyStateName { get; init; }

    public bool IsIntraState { get; init; }

    /// <summary>
    /// These amounts are only stored; nothing in this record checks that they add up to GrandTotal.
    /// </summary>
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
    /// The status fields are free strings; no set of allowed values is enforced here.
    /// </summary>
    public string DocumentStatus { get; init; } = null!;

    public string WorkflowStatus { get; init; } = null!;

    public string PostingStatus { get; init; } = null!;

    public string SettlementStatus { get; init; } = null!;

    public decimal TotalCharges { get; init; }

    public string? Notes { get; init; }

    public string? TermsAndConditions { get; init; }

    public bool IsActive { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Record equality compares this array and Lines by reference, so two responses holding equal
    /// bytes in separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
