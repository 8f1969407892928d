/*
 * Holds one imported bank statement line as an immutable record: its date, amounts and balance,
 * plus the matching, suggestion, detection, mapping, review and posting results recorded against
 * it. Properties are init-only, so a changed line is made with a with-expression, and two lines
 * compare equal when every property matches.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Banking
{
    public sealed record BankStatementLineItem
    {
        public int Id { get; init; }

        public int ImportId { get; init; }

        public DateOnly TransactionDate { get; init; }

        /// <summary>
        /// This and the other non-nullable string properties have no initializer, so they stay null
        /// unless an object initializer sets them.
        /// </summary>
        public string Description { get; init; }

        public string? ReferenceNo { get; init; }

        /// <summary>
        /// Debit and credit are two separate non-null amounts rather than one signed value, and
        /// both read zero if unset.
        /// </summary>
        public decimal DebitAmount { get; init; }

        public decimal CreditAmount { get; init; }

        /// <summary>
        /// Nullable, so a missing running balance stays distinct from a zero balance.
        /// </summary>
        public decimal? Balance { get; init; }

        public string MatchStatus { get; init; }

        public long? MatchedBankTransactionId { get; init; }

        public string? MatchedBankTransactionDescription { get; init; }

        public string SuggestedPostingType { get; init; }

        public string SuggestedDirection { get; init; }

        public string? SuggestionReason { get; init; }

        public decimal? SuggestionConfidence { get; init; }

        public string ReviewStatus { get; init; }

        public string? OverridePostingType { get; init; }

        public int? PostingDocumentId { get; init; }

        public string? PostingDocumentNo { get; init; }

        public string? PostingError { get; init; }

        public string SuggestedPartyType { get; init; }

        public int? SuggestedPartyId { get; init; }

        public string? SuggestedPartyName { get; init; }

        public int? SuggestedLedgerAccountId { get; init; }

        public string? SuggestedLedgerAccountName { get; init; }

        public string DetectionStatus { get; init; }

        public string? DetectionEvidence { get; init; }

        public string MappedPartyType { get; init; }

        public int? MappedPartyId { get; init; }

        public int? MappedLedgerAccountId { get; init; }

        public string SuggestedDocumentType { get; init; }

        public int? SuggestedDocumentId { get; init; }

        public string? SuggestedDocumentNo { get; init; }

        public decimal? SuggestedDocumentAmount { get; init; }

        public decimal? SuggestedDocumentBalance { get; init; }

        public string MappedDocumentType { get; init; }

        public int? MappedDocumentId { get; init; }
    }
}
