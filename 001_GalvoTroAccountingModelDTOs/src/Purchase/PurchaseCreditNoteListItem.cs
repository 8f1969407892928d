/*
 * Holds one purchase credit note's summary row, with the vendor name and original invoice number
 * given as plain text.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Purchase
{
    public sealed record PurchaseCreditNoteListItem
    {
        public int Id { get; init; }
        /// <summary>
        /// As with the other null! strings here, this stays null unless it is set at creation.
        /// </summary>
        public string DocumentNo { get; init; } = null!;
        public DateOnly DocumentDate { get; init; }
        public string VendorName { get; init; } = null!;
        public string OriginalInvoiceNo { get; init; } = null!;
        public decimal GrandTotal { get; init; }
        public string DocumentStatus { get; init; } = null!;
        public bool IsActive { get; init; }
    }
}
