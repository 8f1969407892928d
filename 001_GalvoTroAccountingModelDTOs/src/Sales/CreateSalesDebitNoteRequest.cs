/*
 * Holds the fields for creating a sales debit note as an immutable record: header identifiers,
 * customer and original-invoice references, supply location, tax totals and line items. Properties
 * are init-only, so values are fixed once the object is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Payload to create a sales (retail invoice) debit note.
/// </summary>
public sealed record CreateSalesDebitNoteRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }
    public string? DocumentNo { get; init; }

    [Required]
    public DateOnly DocumentDate { get; init; }

    [Required]
    public int CustomerId { get; init; }

    /// <summary>Original retail sale invoice this debit note references.</summary>
    public int? OriginalInvoiceId { get; init; }

    public string? OriginalInvoiceNo { get; init; }
    public DateOnly? OriginalInvoiceDate { get; init; }
    public string? Reason { get; init; }
    public int? PlaceOfSupplyStateId { get; init; }
    public bool IsIntraState { get; init; }

    /// <summary>
    /// Totals are kept as supplied; nothing here derives them from the lines or checks that they
    /// add up.
    /// </summary>
    public decimal SubTotal { get; init; }
    public decimal TaxableAmount { get; init; }
    public decimal TotalCgst { get; init; }
    public decimal TotalSgst { get; init; }
    public decimal TotalIgst { get; init; }
    public decimal TotalCess { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal RoundOff { get; init; }
    public decimal GrandTotal { get; init; }
    public string? DocumentStatus { get; init; }

    /// <summary>
    /// Both line collections are nullable and hold the same line type.
    /// </summary>
    public IReadOnlyList<CreateSalesDebitNoteLineRequest>? Lines { get; init; }
    public IReadOnlyList<CreateSalesDebitNoteLineRequest>? LineItems { get; init; }

    /// <summary>
    /// When a caller omits this value, the record is created active.
    /// </summary>
    public bool IsActive { get; init; } = true;
    public string? Remarks { get; init; }
}
