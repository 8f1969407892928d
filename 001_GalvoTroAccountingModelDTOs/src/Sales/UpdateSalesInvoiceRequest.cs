/*
 * Immutable sealed record carrying the data for updating a sales invoice: document header,
 * customer and addresses, GST split, currency, totals, status fields, line items and a row-version
 * byte array. It has no methods, so nothing is computed or validated here and every value arrives
 * exactly as the caller set it.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

//GalvoTro.Accounting.Model/DTOs/Sales/UpdateSalesInvoiceRequest.cs

public sealed record UpdateSalesInvoiceRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    /// <summary>
    /// A non-nullable DateOnly, so an omitted date becomes default(DateOnly) rather than null.
    /// </summary>
    public DateOnly DocumentDate { get; init; }
    public string? DocumentType { get; init; }

    public int? SalesOrderId { get; init; }

    /// <summary>
    /// Unlike the nullable ids around it, an omitted customer id becomes 0.
    /// </summary>
    public int CustomerId { get; init; }
    public int? CustomerAddressId { get; init; }

    public int? ShippingAddressId { get; init; }

    public string? BillingGstin { get; init; }
    public string? ShippingGstin { get; init; }

    public int? PlaceOfSupplyStateId { get; init; }

    /// <summary>
    /// Both flags default to false when omitted.
    /// </summary>
    public bool IsIntraState { get; init; }
    public bool IsReverseCharge { get; init; }

    public int? CurrencyId { get; init; }

    /// <summary>
    /// Defaults to 0 when omitted, and nothing here checks its value.
    /// </summary>
    public decimal ExchangeRate { get; init; }

    public int? PaymentTermId { get; init; }
    public DateOnly? DueDate { get; init; }

    public string? SalesPersonName { get; init; }

    public long? SalesPersonUserId { get; init; }

    public string? ReferenceNo { get; init; }

    /// <summary>
    /// Totals are taken as given; nothing here checks that they add up to GrandTotal.
    /// </summary>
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

    public string? AmountInWords { get; init; }

    public decimal PaidAmount { get; init; }
    public decimal BalanceAmount { get; init; }

    public string? DocumentStatus { get; init; }
    public string? WorkflowStatus { get; init; }
    public string? ApprovalStatus { get; init; }
    public string? PostingStatus { get; init; }
    public string? SettlementStatus { get; init; }

    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }

    /// <summary>
    /// The null! initializer means either list is null at runtime when not set, despite the
    /// non-nullable type.
    /// </summary>
    public IReadOnlyList<CreateSalesInvoiceLineRequest> Lines { get; init; } = null!;
    public IReadOnlyList<CreateSalesInvoiceLineRequest> LineItems { get; init; } = null!;

    public bool IsActive { get; init; }
    public string? Remarks { get; init; }

    /// <summary>
    /// Stays null when omitted.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
