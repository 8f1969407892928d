/*
 * Carries one day book entry as an immutable record; all properties are init-only and compared by
 * value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence
{
    // Shared day book model.
    public sealed record DayBookRow
    {
        /// <summary>
        /// Nullable, so a row may carry no voucher id at all.
        /// </summary>
        public int? VoucherId { get; init; }

        public DateOnly Date { get; init; }

        public string VoucherNo { get; init; }

        public string Type { get; init; }

        public string Narration { get; init; }

        public string Source { get; init; }

        public decimal Debit { get; init; }

        public decimal Credit { get; init; }

        public int Lines { get; init; }

        public string Status { get; init; }
    }
}
