/*
 * Carries a payment's fields as an immutable record: branch and year, document numbering, party
 * and account links, currency amounts, cheque and transfer details, status strings and flags, plus
 * a row version. Init-only setters fix a request once it is built, and the generated record
 * equality compares the byte array by reference, so two requests holding equal version bytes still
 * compare unequal.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment {
    public sealed record UpdatePaymentRequest {

        public int? BranchId { get; init; }

        public int? FinancialYearId { get; init; }

        public string DocumentNo { get; init; } = default!;

        /// <summary>
        /// Non-nullable, so an omitted date arrives as DateOnly.MinValue rather than null.
        /// </summary>
        public DateOnly DocumentDate { get; init; }

        public string PaymentType { get; init; } = default!;

        public string PaymentDirection { get; init; } = default!;

        public string PartyType { get; init; } = default!;

        public int? CustomerId { get; init; }

        public int? VendorId { get; init; }

        public int? PaymentModeId { get; init; }

        public int? BankAccountId { get; init; }

        public int? CashAccountId { get; init; }

        public int? CurrencyId { get; init; }

        /// <summary>
        /// Defaults to zero when not supplied; nothing here checks that it is positive.
        /// </summary>
        public decimal ExchangeRate { get; init; }

        public decimal Amount { get; init; }

        /// <summary>
        /// The allocated and unallocated parts are sent separately from Amount, and this type does
        /// not check that they add up to it.
        /// </summary>
        public decimal AllocatedAmount { get; init; }

        public decimal UnallocatedAmount { get; init; }

        public string? ReferenceNo { get; init; }

        public string? ChequeNo { get; init; }

        public DateOnly? ChequeDate { get; init; }

        public int? VendorBankDetailId { get; init; }

        public int? CustomerBankDetailId { get; init; }

        public string? TransactionId { get; init; }

        public string? Notes { get; init; }

        public string DocumentStatus { get; init; } = default!;

        public string WorkflowStatus { get; init; } = default!;

        public string ApprovalStatus { get; init; } = default!;

        public string PostingStatus { get; init; } = default!;

        public string SettlementStatus { get; init; } = default!;

        public bool IsAdvance { get; init; }

        public bool IsOnAccount { get; init; }

        public bool IsActive { get; init; }

        public string? Remarks { get; init; }

        public string? SourceSystem { get; init; }

        public string? ExternalRefNo { get; init; }

        public byte[] RowVersion { get; init; } = default!;

    }
}
