/*
 * Immutable record returning a stored payment settlement; it adds its own Id, the owning PaymentId
 * and RowVersion to the fields the create request accepts.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record PaymentSettlementResponse
    {
        public int Id { get; init; }  // PaymentSettlementId

        public int PaymentId { get; init; }

        // Supplier Invoice / Sales Invoice / Expense / Generic AP
        public string InvoiceType { get; init; }

        public int InvoiceId { get; init; }

        public string InvoiceNo { get; init; }

        public DateOnly? InvoiceDate { get; init; }

        public decimal InvoiceAmount { get; init; }

        public decimal SettledAmount { get; init; }

        public DateOnly SettlementDate { get; init; }

        public string Remarks { get; init; }

        public bool IsActive { get; init; }

        /// <summary>
        /// Record equality compares this array by reference, so two responses holding identical
        /// bytes are still unequal.
        /// </summary>
        public byte[] RowVersion { get; init; }
    }
}
