/*
 * Immutable input for creating a collection forecast; it carries none of the identifiers, status
 * or tracking fields that the response has.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record CreateCollectionForecastRequest
    {
        public int? CustomerId { get; init; }
        public DateOnly ForecastDate { get; init; }
        public decimal ExpectedAmount { get; init; }
        public int? InvoiceId { get; init; }
        public string? InvoiceNo { get; init; }
        public DateOnly? DueDate { get; init; }
        public string? Remarks { get; init; }
        public string? Priority { get; init; }
        public DateOnly? ReminderDate { get; init; }
        /// <summary>
        /// Omitting IsActive yields true, not false.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }
}
