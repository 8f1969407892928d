/*
 * Carries a purchase order's header fields, amounts, statuses and line requests as an immutable
 * record, with data-annotation attributes declaring the limits that a DataAnnotations validator
 * checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseOrderRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    [Required]
    [StringLength(50)]
    public string DocumentNo { get; init; } = default!;
    public DateOnly DocumentDate { get; init; }
    [Required]
    public int VendorId { get; init; }
    public int? VendorAddressId { get; init; }
    public int? CurrencyId { get; init; }
    /// <summary>
    /// The upper bound is decimal.MaxValue, so in practice this range only rejects negative values;
    /// the same holds for the amount fields below.
    /// </summary>
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal ExchangeRate { get; init; }
    public int? PaymentTermId { get; init; }
    [StringLength(50)]
    public string? ReferenceNo { get; init; }
    public DateOnly? ReferenceDate { get; init; }
    public DateOnly? ExpectedDeliveryDate { get; init; }
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal SubTotal { get; init; }
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal DiscountAmount { get; init; }
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal TaxableAmount { get; init; }
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal TotalTaxAmount { get; init; }
    [Range(typeof(decimal), "0", "79228162514264337593543950335")]
    public decimal TotalCharges { get; init; }
    /// <summary>
    /// RoundOff has no range, so it may be negative.
    /// </summary>
    public decimal RoundOff { get; init; }
    /// <summary>
    /// This range spans every decimal value, so GrandTotal may be negative.
    /// </summary>
    [Range(typeof(decimal), "-79228162514264337593543950335", "79228162514264337593543950335")]
    public decimal GrandTotal { get; init; }
    public string? AmountInWords { get; init; }
    [StringLength(30)]
    public string DocumentStatus { get; init; } = default!;
    [StringLength(30)]
    public string WorkflowStatus { get; init; } = default!;
    [StringLength(30)]
    public string ApprovalStatus { get; init; } = default!;
    public string? Notes { get; init; }
    public string? TermsAndConditions { get; init; }
    /// <summary>
    /// MinLength on a collection checks its count, so an empty list fails validation.
    /// </summary>
    [Required]
    [MinLength(1)]
    public IReadOnlyList<CreatePurchaseOrderLineRequest> Lines { get; init; } = default!;
    /// <summary>
    /// LineItems is optional and has no validation attributes.
    /// </summary>
    public IReadOnlyList<CreatePurchaseOrderLineRequest>? LineItems { get; init; }
    public bool IsActive { get; init; }
    [StringLength(500)]
    public string? Remarks { get; init; }
    public byte[]? RowVersion { get; init; }
}
