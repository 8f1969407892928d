/*
 * Two immutable records carry purchase order data: one holds the header, totals and line items a
 * caller sends to create an order, and the other is a flat summary row, with vendor name and
 * statuses, for listing orders.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseOrderRequest
{
	public int? BranchId { get; init; }
	public int? FinancialYearId { get; init; }
	public string? DocumentNo { get; init; }
	/// <summary>
	/// Not nullable, so an omitted date stays at default(DateOnly), 0001-01-01, instead of null.
	/// </summary>
	public DateOnly DocumentDate { get; init; }
	public int VendorId { get; init; }
	public int? VendorAddressId { get; init; }
	public int? CurrencyId { get; init; }
	/// <summary>
	/// A decimal with no initializer, so it is 0 when the caller leaves it out.
	/// </summary>
	public decimal ExchangeRate { get; init; }
	public int? PaymentTermId { get; init; }
	public string? ReferenceNo { get; init; }
	public DateOnly? ReferenceDate { get; init; }
	public DateOnly? ExpectedDeliveryDate { get; init; }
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
	/// <summary>
	/// This and LineItems share one element type and may each be null.
	/// </summary>
	public IReadOnlyList<CreatePurchaseOrderLineRequest>? Lines { get; init; }
	public IReadOnlyList<CreatePurchaseOrderLineRequest>? LineItems { get; init; }
	public bool IsActive { get; init; }
	public string? Remarks { get; init; }
}

public sealed record PurchaseOrderListItem
{
	public int Id { get; init; }
	public string DocumentNo { get; init; }
	public DateOnly DocumentDate { get; init; }
	public string VendorName { get; init; }
	public decimal GrandTotal { get; init; }
	public string DocumentStatus { get; init; }
	public string ApprovalStatus { get; init; }
	public DateOnly? ExpectedDeliveryDate { get; init; }
	public decimal SubTotal { get; init; }
	public decimal TotalTaxAmount { get; init; }
	public bool IsActive { get; init; }
}
