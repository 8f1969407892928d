/*
 * Immutable read model of one purchase invoice, holding its header, vendor, tax totals, status
 * strings, lines and row version; as a sealed record with init-only properties, its values can
 * only be set in an object initializer or copied and changed with a `with` expression.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseInvoiceResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? BranchName { get; init; }
    public int? FinancialYearId { get; init; }

    /// <summary>
    /// The default! initializer only silences nullable warnings, so a creator that leaves out this
    /// or any other default! property gets null despite the non-nullable type.
    /// </summary>
    public string DocumentNo { get; init; } = default!;
    public DateOnly DocumentDate { get; init; }

    public string VendorInvoiceNo { get; init; } = default!;
    public DateOnly? VendorInvoiceDate { get; init; }

    public int VendorId { get; init; }
    public string VendorName { get; init; } = default!;
    public int? VendorAddressId { get; init; }

    public int? PurchaseOrderId { get; init; }
    public int? PurchaseReceiptId { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public string? PlaceOfSupplyStateName { get; init; }

    public bool IsIntraState { get; init; }
    public bool IsReverseCharge { get; init; }

    public int? CurrencyId { get; init; }
    public string? CurrencyName { get; init; }
    /// <summary>
    /// Like every decimal here, this is 0 when not set, and nothing in the record works it out or
    /// checks it against the other totals.
    /// </summary>
    public decimal ExchangeRate { get; init; }

    public int? PaymentTermId { get; init; }
    public string? PaymentTermName { get; init; }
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
    public decimal CreditNoteAmount { get; init; }
    public decimal DebitNoteAmount { get; init; }
    public bool IsItcEligible { get; init; }
    public decimal ItcClaimAmount { get; init; }

    /// <summary>
    /// These six statuses are plain strings with no check here, so any text, even empty, is
    /// accepted.
    /// </summary>
    public string DocumentStatus { get; init; } = default!;
    public string WorkflowStatus { get; init; } = default!;
    public string ApprovalStatus { get; init; } = default!;
    public string PostingStatus { get; init; } = default!;
    public string SettlementStatus { get; init; } = default!;
    public string TaxStatus { get; init; } = default!;

    public string? Notes { get; init; }

    /// <summary>
    /// Record equality compares this list by reference, not item by item, so two responses whose
    /// lines sit in different list instances are unequal.
    /// </summary>
    public IReadOnlyList<PurchaseInvoiceLineResponse> Lines { get; init; } = default!;

    public bool IsActive { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// The array also compares by reference under record equality, so equal bytes in separate
    /// arrays make the records unequal.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
