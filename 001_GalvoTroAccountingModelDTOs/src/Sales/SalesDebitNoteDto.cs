/*
 * Two immutable records carry sales debit note data: a full update payload with header fields, tax
 * and charge totals, status strings, line requests and a row-version token, and a slimmer summary
 * row for listings. Neither record validates its values or computes any total.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Sales
{
    public sealed record UpdateSalesDebitNoteRequest
    {
        public int? BranchId { get; init; }
        public int? FinancialYearId { get; init; }
        /// <summary>
        /// The null! default only silences nullable warnings, so an instance built without this
        /// initializer holds null here.
        /// </summary>
        public string DocumentNo { get; init; } = null!;
        public DateOnly DocumentDate { get; init; }
        public int CustomerId { get; init; }
        public int? OriginalInvoiceId { get; init; }
        public string? OriginalInvoiceNo { get; init; }
        public DateOnly? OriginalInvoiceDate { get; init; }
        public string? Reason { get; init; }
        public int? PlaceOfSupplyStateId { get; init; }
        public bool IsIntraState { get; init; }
        public decimal SubTotal { get; init; }
        public decimal DiscountAmount { get; init; }
        public decimal TaxableAmount { get; init; }
        /// <summary>
        /// Nothing here ties IsIntraState to which of the CGST, SGST or IGST totals is filled.
        /// </summary>
        public decimal TotalCgst { get; init; }
        public decimal TotalSgst { get; init; }
        public decimal TotalIgst { get; init; }
        public decimal TotalCess { get; init; }
        public decimal TotalTaxAmount { get; init; }
        public decimal RoundOff { get; init; }
        public decimal GrandTotal { get; init; }
        public string DocumentStatus { get; init; } = null!;
        public string PostingStatus { get; init; } = null!;
        public string ApprovalStatus { get; init; } = null!;
        public decimal TotalCharges { get; init; }
        public string? Notes { get; init; }
        public string? TermsAndConditions { get; init; }

        /// <summary>
        /// Lines and LineItems share one element type and neither is derived from the other, so
        /// each is filled on its own.
        /// </summary>
        public IReadOnlyList<CreateSalesDebitNoteLineRequest> Lines { get; init; } = null!;

        public IReadOnlyList<CreateSalesDebitNoteLineRequest> LineItems { get; init; } = null!;

        public bool IsActive { get; init; }
        public string? Remarks { get; init; }
        /// <summary>
        /// Record equality compares this array by reference, so two requests with equal bytes in
        /// separate arrays are not equal.
        /// </summary>
        public byte[] RowVersion { get; init; } = null!;
    }

    public sealed record SalesDebitNoteListItem
    {
        public int Id { get; init; }
        public string DocumentNo { get; init; } = null!;
        public DateOnly DocumentDate { get; init; }
        /// <summary>
        /// Nullable, so a listing row can still be shown when no customer name is supplied.
        /// </summary>
        public string? CustomerName { get; init; }
        public string? OriginalInvoiceNo { get; init; }
        public decimal GrandTotal { get; init; }
        public string DocumentStatus { get; init; } = null!;
        public bool IsActive { get; init; }
    }
}
