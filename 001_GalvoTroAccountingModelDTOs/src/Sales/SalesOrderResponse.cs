/*
 * Immutable sealed record carrying one sales order's header, money totals, three status strings
 * and its line items back to callers. Members marked required must be set in the object
 * initializer, or the code won't compile; omitted members keep their defaults (null, zero, false).
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Sales
{
    /// <summary>
    /// Full Sales Order response with header and line item details.
    /// </summary>
    public sealed record SalesOrderResponse
    {
        public required int Id { get; init; }
        public required int CompanyId { get; init; }
        public int? BranchId { get; init; }
        public string? BranchName { get; init; }
        public int? FinancialYearId { get; init; }
        public required string DocumentNo { get; init; }
        public required DateOnly DocumentDate { get; init; }
        public required int CustomerId { get; init; }
        public required string CustomerName { get; init; }
        public int? CustomerAddressId { get; init; }
        public int? ShippingAddressId { get; init; }
        public int? CurrencyId { get; init; }
        public string? CurrencyName { get; init; }
        /// <summary>
        /// Being a non-nullable decimal, an unset ExchangeRate is 0, not 1.
        /// </summary>
        public decimal ExchangeRate { get; init; }
        public int? PaymentTermId { get; init; }
        public string? PaymentTermName { get; init; }
        public string? SalesPersonName { get; init; }
        public long? SalesPersonUserId { get; init; }
        public string? ReferenceNo { get; init; }
        public DateOnly? ReferenceDate { get; init; }
        public DateOnly? DeliveryDate { get; init; }
        /// <summary>
        /// The totals from SubTotal to GrandTotal are stored values only; nothing here recalculates
        /// them or checks that they agree.
        /// </summary>
        public decimal SubTotal { get; init; }
        public decimal DiscountAmount { get; init; }
        public decimal TaxableAmount { get; init; }
        public decimal TotalTaxAmount { get; init; }
        public decimal TotalCharges { get; init; }
        public decimal RoundOff { get; init; }
        public decimal GrandTotal { get; init; }
        public string? AmountInWords { get; init; }
        public required string DocumentStatus { get; init; }
        public required string WorkflowStatus { get; init; }
        public required string ApprovalStatus { get; init; }
        public string? Notes { get; init; }
        public string? TermsAndConditions { get; init; }
        /// <summary>
        /// Record equality compares this list by reference, not element by element.
        /// </summary>
        public IReadOnlyList<SalesOrderLineResponse> Lines { get; init; }
        public required bool IsActive { get; init; }
        public string? Remarks { get; init; }
        /// <summary>
        /// Like Lines, this array takes part in record equality by reference, so two equal byte
        /// contents in separate arrays make instances unequal.
        /// </summary>
        public byte[]? RowVersion { get; init; }
    }
}
