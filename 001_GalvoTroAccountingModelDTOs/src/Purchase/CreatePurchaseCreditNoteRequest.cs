/*
 * Holds the input for creating a purchase credit note against a vendor as an immutable sealed
 * record: header fields, place-of-supply flags, tax and total amounts, and line requests.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Purchase
{
    public sealed record CreatePurchaseCreditNoteRequest
    {
        public int? BranchId { get; init; }
        public int? FinancialYearId { get; init; }

        public string? DocumentNo { get; init; }
        public DateOnly DocumentDate { get; init; }

        public int VendorId { get; init; }
        public int? OriginalInvoiceId { get; init; }
        /// <summary>
        /// The null! initializer only silences nullable warnings, so this is still null at run time
        /// if a caller leaves it out.
        /// </summary>
        public string OriginalInvoiceNo { get; init; } = null!;

        public string? Reason { get; init; }
        public bool GoodsReturned { get; init; }

        public int? PlaceOfSupplyStateId { get; init; }
        public bool IsIntraState { get; init; }

        public decimal SubTotal { get; init; }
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
        /// Both lists are nullable and neither is required here. Record equality compares them by
        /// reference, not by their items.
        /// </summary>
        public IReadOnlyList<CreatePurchaseCreditNoteLineRequest>? Lines { get; init; }
        public IReadOnlyList<CreatePurchaseCreditNoteLineRequest>? LineItems { get; init; }

        public bool IsActive { get; init; }
        public string? Remarks { get; init; }
    }
}
