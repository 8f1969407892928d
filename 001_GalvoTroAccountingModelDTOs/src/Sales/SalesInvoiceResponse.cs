/*
 * Carries one sales invoice as a sealed record of init-only properties: header, customer, tax,
 * totals, statuses and line items. Its values are fixed once the object initializer finishes. It
 * holds no logic, so no total, status or id-to-name pair is computed or checked here. Record
 * equality compares every property, but Lines and RowVersion compare by reference, so two copies
 * built from equal data with separate list or array instances are unequal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>Full read model for a sales invoice.</summary>
public sealed record SalesInvoiceResponse
{
    // ── Lines ─────────────────────────────────────────────────────────────
    public IReadOnlyList<SalesInvoiceLineResponse> Lines { get; init; } = null!;

    /// <summary>
    /// An unset int id reads as zero, while the nullable ids read as null.
    /// </summary>
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public int? FinancialYearId { get; init; }

    // ── Document identity ─────────────────────────────────────────────────
    public string DocumentNo { get; init; } = null!;
    /// <summary>
    /// DateOnly holds no time or time zone, unlike the DateTime values IrnGeneratedOn and
    /// EwayBillDate.
    /// </summary>
    public DateOnly DocumentDate { get; init; }
    /// <summary>
    /// The null! initializers only silence nullable warnings, so a producer that skips these
    /// strings leaves them null at runtime.
    /// </summary>
    public string DocumentType { get; init; } = null!;
    public int? SalesOrderId { get; init; }

    // ── Customer details ──────────────────────────────────────────────────
    public int CustomerId { get; init; }
    public string CustomerName { get; init; } = null!;
    public int? CustomerAddressId { get; init; }
    public int? ShippingAddressId { get; init; }
    public string? BillingGstin { get; init; }
    public string? ShippingGstin { get; init; }

    // ── GST / Tax ─────────────────────────────────────────────────────────
    public int? PlaceOfSupplyStateId { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }
    /// <summary>
    /// Both flags are stored apart from the tax totals; nothing here derives TotalCgst, TotalSgst
    /// or TotalIgst from IsIntraState.
    /// </summary>
    public bool IsIntraState { get; init; }
    public bool IsReverseCharge { get; init; }

    // ── Currency ──────────────────────────────────────────────────────────
    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }
    /// <summary>
    /// Reads as 0 when not set.
    /// </summary>
    public decimal ExchangeRate { get; init; }

    // ── Payment / Credit ──────────────────────────────────────────────────
    public int? PaymentTermId { get; init; }
    public string? PaymentTermName { get; init; }
    public DateOnly? DueDate { get; init; }
    public string? SalesPersonName { get; init; }
    public long? SalesPersonUserId { get; init; }
    public string? ReferenceNo { get; init; }

    // ── Financial totals ──────────────────────────────────────────────────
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
    /// <summary>
    /// GrandTotal is stored, not recalculated from SubTotal, DiscountAmount, TotalTaxAmount,
    /// TotalCharges and RoundOff.
    /// </summary>
    public decimal GrandTotal { get; init; }
    public string? AmountInWords { get; init; }

    // ── Settlement ────────────────────────────────────────────────────────
    public decimal PaidAmount { get; init; }
    /// <summary>
    /// BalanceAmount is likewise taken as given rather than derived from GrandTotal and PaidAmount.
    /// </summary>
    public decimal BalanceAmount { get; init; }
    public decimal CreditNoteAmount { get; init; }
    public decimal DebitNoteAmount { get; init; }

    // ── Status ────────────────────────────────────────────────────────────
    public string DocumentStatus { get; init; } = null!;
    /// <summary>
    /// Statuses are strings, not enums, so any text passes through; only WorkflowStatus may be
    /// null.
    /// </summary>
    public string? WorkflowStatus { get; init; }
    public string ApprovalStatus { get; init; } = null!;
    public string PostingStatus { get; init; } = null!;
    public string SettlementStatus { get; init; } = null!;
    public string TaxStatus { get; init; } = null!;
    public string Irnstatus { get; init; } = null!;
    public string EwayBillStatus { get; init; } = null!;

    // ── E-Invoice / E-Way Bill ────────────────────────────────────────────
    public string? Irn { get; init; }
    public DateTime? IrnGeneratedOn { get; init; }
    public string? EwayBillNo { get; init; }
    public DateTime? EwayBillDate { get; init; }

    // ── Notes ─────────────────────────────────────────────────────────────
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }

    // ── State ─────────────────────────────────────────────────────────────
    public bool IsActive { get; init; }
    public string? Remarks { get; init; }

    /// <summary>
    /// A with-expression copy shares this same array instance, so changing its bytes affects both
    /// records.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
