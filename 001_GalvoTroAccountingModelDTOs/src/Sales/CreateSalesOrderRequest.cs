/*
 * Holds the input for creating a sales order as an immutable record of header fields, amounts and
 * line requests, set through object initializers.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Record equality compares the two list properties by reference, so requests with separate but
/// identical line lists are not equal.
/// </summary>
public sealed record CreateSalesOrderRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int CustomerId { get; init; }
    public int? CustomerAddressId { get; init; }
    public int? ShippingAddressId { get; init; }
    public int? CurrencyId { get; init; }
    /// <summary>
    /// Defaults to 1 when omitted, so a request without a rate gets 1 rather than 0.
    /// </summary>
    public decimal ExchangeRate { get; init; } = 1m;
    public int? PaymentTermId { get; init; }
    public string? SalesPersonName { get; init; }
    public long? SalesPersonUserId { get; init; }
    public string? ReferenceNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public DateOnly? DeliveryDate { get; init; }
    /// <summary>
    /// SubTotal through GrandTotal are carried as supplied; nothing here derives them from the
    /// lines.
    /// </summary>
    public decimal SubTotal { get; init; }
    public decimal DiscountAmount { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal TotalCharges { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    public string? AmountInWords { get; init; }
    public string? DocumentStatus { get; init; }
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    public IReadOnlyList<CreateSalesOrderLineRequest>? Lines { get; init; }
    /// <summary>
    /// Same type as Lines; either may be null, and this record does not reconcile them.
    /// </summary>
    public IReadOnlyList<CreateSalesOrderLineRequest>? LineItems { get; init; }
    /// <summary>
    /// Defaults to true when not set.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
}
