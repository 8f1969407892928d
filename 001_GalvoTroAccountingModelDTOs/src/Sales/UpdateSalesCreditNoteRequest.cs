/*
 * Immutable update payload for a sales credit note, with branch and year, customer, original
 * invoice links, the GST split, totals, statuses, two line lists of the same request type, and an
 * optional byte-array row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record UpdateSalesCreditNoteRequest
{
    // Branch / Financial Year
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }

    // Basic Info
    public string DocumentNo { get; init; } = default!;
    public DateOnly DocumentDate { get; init; }
    /// <summary>
    /// CustomerId is a non-nullable int, so an omitted value arrives as 0.
    /// </summary>
    public int CustomerId { get; init; }

    // Links
    public int? OriginalInvoiceId { get; init; }
    /// <summary>
    /// Invoice number and date are separate nullable values; nothing here ties them to
    /// OriginalInvoiceId.
    /// </summary>
    public string? OriginalInvoiceNo { get; init; }
    public DateOnly? OriginalInvoiceDate { get; init; }

    // Reason
    public string? Reason { get; init; }

    // GST
    public int? PlaceOfSupplyStateId { get; init; }
    /// <summary>
    /// Defaults to false when the caller does not set it.
    /// </summary>
    public bool IsIntraState { get; init; }

    // Financial
    public decimal SubTotal { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalCgst { get; init; }
    public decimal TotalSgst { get; init; }
    public decimal TotalIgst { get; init; }
    public decimal TotalCess { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal RoundOff { get; init; }
    /// <summary>
    /// These money fields are plain decimals with no checks here, so this type does not enforce
    /// that SubTotal minus DiscountAmount equals TaxableAmount.
    /// </summary>
    public decimal GrandTotal { get; init; }

    // Status
    public string? DocumentStatus { get; init; }
    public string? PostingStatus { get; init; }
    public string? ApprovalStatus { get; init; }

    // Charges
    public decimal TotalCharges { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }

    // Legacy lines
    public IReadOnlyList<CreateSalesCreditNoteLineRequest> Lines { get; init; } = default!;

    // New Line Items tab
    public IReadOnlyList<CreateSalesCreditNoteLineRequest> LineItems { get; init; } = default!;

    public bool IsActive { get; init; }
    public string? Remarks { get; init; }

    // Optimistic concurrency
    public byte[]? RowVersion { get; init; }
}
