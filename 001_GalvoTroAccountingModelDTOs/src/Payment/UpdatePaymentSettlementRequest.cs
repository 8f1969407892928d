/*
 * Immutable record for changing an existing settlement; it mirrors the create request and adds
 * RowVersion, but identifies no settlement itself.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record UpdatePaymentSettlementRequest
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
        /// This flag has no initializer here, so an omitted value becomes false rather than true.
        /// </summary>
        public bool IsActive { get; init; }

        public byte[] RowVersion { get; init; }

    }
}
