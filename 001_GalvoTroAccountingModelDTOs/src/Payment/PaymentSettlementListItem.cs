using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    /// <summary>
    /// Lightweight settlement row used for listing and other read helpers.
    /// </summary>
    public sealed record PaymentSettlementListItem
    {
        public int Id { get; init; }
        /// <summary>
        /// InvoiceType and InvoiceNo start as null despite the non-nullable type; the ! only mutes
        /// the compiler warning.
        /// </summary>
        public string InvoiceType { get; init; } = default!;
        public string InvoiceNo { get; init; } = default!;
        public decimal InvoiceAmount { get; init; }
        public decimal SettledAmount { get; init; }
        public DateOnly SettlementDate { get; init; }
        public bool IsActive { get; init; }
    }
}
