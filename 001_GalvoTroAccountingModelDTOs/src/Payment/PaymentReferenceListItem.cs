using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record PaymentReferenceListItem
    {
        public int Id { get; init; } // PaymentReferenceId

        public string ReferenceType { get; init; } // Cheque, Bank Transfer, Wallet, Merchant Payment

        public string ReferenceDocumentNo { get; init; } // Real payment proof / transaction ref

        /// <summary>
        /// Nullable, so a reference may be listed without a date.
        /// </summary>
        public DateOnly? ReferenceDate { get; init; }

        public bool IsActive { get; init; }
    }
}
