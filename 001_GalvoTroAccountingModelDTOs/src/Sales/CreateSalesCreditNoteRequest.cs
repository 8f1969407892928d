/*
 * Holds the data for creating a sales credit note as an immutable record: header fields, the
 * customer, an optional reference to the original invoice, tax and total amounts, and line items.
 * Every property is init-only, so values are fixed once the object initializer ends.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record CreateSalesCreditNoteRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    /// <summary>
    /// These strings are initialised to null!, so they stay null unless the initializer sets them,
    /// and the compiler gives no warning.
    /// </summary>
    public string DocumentNo { get; init; } = null!;
    public DateOnly DocumentDate { get; init; }
    public int CustomerId { get; init; }
    public int? OriginalInvoiceId { get; init; }
    public string OriginalInvoiceNo { get; init; } = null!;
    public DateOnly? OriginalInvoiceDate { get; init; }
    public string Reason { get; init; } = null!;
    public int? PlaceOfSupplyStateId { get; init; }
    public bool IsIntraState { get; init; }
    /// <summary>
    /// Amounts are stored exactly as given; the record performs no calculation or check that they
    /// agree.
    /// </summary>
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
    /// <summary>
    /// Both line collections share one element type and either may be null.
    /// </summary>
    public IReadOnlyList<CreateSalesCreditNoteLineRequest>? Lines { get; init; }
    public IReadOnlyList<CreateSalesCreditNoteLineRequest>? LineItems { get; init; }
    /// <summary>
    /// Defaults to true when the initializer omits it.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
}
