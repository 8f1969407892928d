/*
 * Immutable record holding the input for creating one settlement against an invoice; it carries no
 * settlement or payment identifier.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record CreatePaymentSettlementRequest
    {
        public string InvoiceType { get; init; }

        public int InvoiceId { get; init; }

        public string InvoiceNo { get; init; }

        public DateOnly? InvoiceDate { get; init; }

        public decimal InvoiceAmount { get; init; }

        public decimal SettledAmount { get; init; }

        public DateOnly SettlementDate { get; init; }

        public string Remarks { get; init; }

        /// <summary>
        /// If a caller omits this flag, it stays true.
        /// </summary>
        public bool IsActive { get; init; } = true;   
    }

}
