/*
 * Carries a sales credit note as a read-only result: identifiers, customer, optional
 * original-invoice reference, place of supply, amount totals, status strings, e-invoice fields and
 * line items, all set once through init accessors.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesCreditNoteResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }

    /// <summary>
    /// The null! initializer only silences nullable warnings; this property, like the other null!
    /// members, stays null unless an object initializer sets it.
    /// </summary>
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }

    public int CustomerId { get; init; }
    public string CustomerName { get; init; } = null!;

    /// <summary>
    /// The type allows no original invoice, and the number and date beside it are nullable
    /// likewise.
    /// </summary>
    public int? OriginalInvoiceId { get; init; }
    public string? OriginalInvoiceNo { get; init; }
    public DateOnly? OriginalInvoiceDate { get; init; }

    public string Reason { get; init; } = null!;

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

    public string DocumentStatus { get; init; } = null!;
    public string WorkflowStatus { get; init; } = null!;
    public string PostingStatus { get; init; } = null!;
    public string SettlementStatus { get; init; } = null!;
    public string ApprovalStatus { get; init; } = null!;

    public decimal TotalCharges { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    public string? Irn { get; init; }
    public DateTime? IrnGeneratedOn { get; init; }

    /// <summary>
    /// Record value equality compares this list and RowVersion by reference, so two responses
    /// holding equal lines in separate instances are not equal.
    /// </summary>
    public IReadOnlyList<SalesCreditNoteLineResponse> Lines { get; init; } = null!;

    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}
