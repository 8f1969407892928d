/*
 * Holds the values a caller supplies to change a sales order: header references, dates, totals,
 * status text, order lines and a row version, as a sealed record whose init-only properties are
 * set once at construction.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record UpdateSalesOrderRequest
{
    public int? BranchId { get; init; }

    public int? FinancialYearId { get; init; }

    /// <summary>
    /// The null! initializer only silences the nullable warning; the property is still null unless
    /// a caller sets it.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public int CustomerId { get; init; }

    public int? CustomerAddressId { get; init; }

    public int? ShippingAddressId { get; init; }

    public int? CurrencyId { get; init; }

    public decimal ExchangeRate { get; init; }

    public int? PaymentTermId { get; init; }

    public string? SalesPersonName { get; init; }

    public long? SalesPersonUserId { get; init; }

    public string? ReferenceNo { get; init; }

    public DateOnly? ReferenceDate { get; init; }

    public DateOnly? DeliveryDate { get; init; }

    public decimal SubTotal { get; init; }

    public decimal DiscountAmount { get; init; }

    public decimal TaxableAmount { get; init; }

    public decimal TotalTaxAmount { get; init; }

    public decimal TotalCharges { get; init; }

    public decimal RoundOff { get; init; }

    public decimal GrandTotal { get; init; }

    public string? AmountInWords { get; init; }

    public string? DocumentStatus { get; init; }

    public string? WorkflowStatus { get; init; }

    public string? ApprovalStatus { get; init; }

    public string? Notes { get; init; }

    public string? TermsAndConditions { get; init; }

    /// <summary>
    /// Lines and LineItems share the same line type, either may be null, and nothing here ties one
    /// to the other.
    /// </summary>
    public IReadOnlyList<CreateSalesOrderLineRequest>? Lines { get; init; }

    public IReadOnlyList<CreateSalesOrderLineRequest>? LineItems { get; init; }

    public bool IsActive { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, so equal bytes in separate arrays make
    /// requests unequal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
