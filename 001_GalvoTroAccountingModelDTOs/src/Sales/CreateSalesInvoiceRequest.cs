/*
 * Carries the data for creating a sales invoice: header identifiers, customer and GST addressing,
 * currency, precomputed tax and amount totals, and line items. As a record with init-only
 * properties, it is set only at construction or through with-expressions.
 */
using System.Text.Json.Serialization;
namespace GalvoTro.Accounting.Model.DTOs.Sales;
public sealed record CreateSalesInvoiceRequest
{
    /// <summary>
    /// Skipped by System.Text.Json in both directions, so a JSON body cannot set it; it stays false
    /// unless code sets it.
    /// </summary>
    [JsonIgnore]
    public bool SkipCreditCheck { get; init; }
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public string? DocumentType { get; init; }
    public int? SalesOrderId { get; init; }
    /// <summary>
    /// Non-nullable, so an omitted customer arrives as 0 rather than null.
    /// </summary>
    public int CustomerId { get; init; }
    public int? CustomerAddressId { get; init; }
    public int? ShippingAddressId { get; init; }
    public string? BillingGstin { get; init; }
    public string? ShippingGstin { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public bool IsIntraState { get; init; }
    public bool IsReverseCharge { get; init; }
    public int? CurrencyId { get; init; }
    /// <summary>
    /// An omitted rate stays 1 instead of decimal's default of 0.
    /// </summary>
    public decimal ExchangeRate { get; init; } = 1;
    public int? PaymentTermId { get; init; }
    public DateOnly? DueDate { get; init; }
    public string? SalesPersonName { get; init; }
    public long? SalesPersonUserId { get; init; }
    public string? ReferenceNo { get; init; }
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
    public string? DocumentStatus { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    /// <summary>
    /// Lines and LineItems share one element type; this record neither merges them nor prefers
    /// either.
    /// </summary>
    public IReadOnlyList<CreateSalesInvoiceLineRequest>? Lines { get; init; }
    public IReadOnlyList<CreateSalesInvoiceLineRequest>? LineItems { get; init; }
    /// <summary>
    /// Defaults to true when the JSON omits it.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
}
