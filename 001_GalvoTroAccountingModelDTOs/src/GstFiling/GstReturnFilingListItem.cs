/*
 * Read-only row for listing GST return filings, with the branch shown by name and a preformatted
 * period label.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.GstFiling
{
    public sealed record GstReturnFilingListItem
    {
        public int Id { get; init; }
        public string BranchName { get; init; } = null!;
        public string ReturnType { get; init; } = null!;
        public string PeriodType { get; init; } = null!;
        public string PeriodLabel { get; init; } = null!;
        public DateOnly PeriodStartDate { get; init; }
        public DateOnly PeriodEndDate { get; init; }
        public DateOnly? DueDate { get; init; }
        public string Status { get; init; } = null!;
        public string? Arn { get; init; }
        public DateTime? FiledOn { get; init; }
        public decimal TaxPayableAmount { get; init; }
        public decimal LateFeeAmount { get; init; }
        public bool IsOverdue { get; init; }
        /// <summary>
        /// Defaults to an empty array, not null. Record equality compares this array by reference,
        /// so rows whose bytes match in separate arrays are unequal.
        /// </summary>
        public byte[] RowVersion { get; init; } = [];
    }
}
