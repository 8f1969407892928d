/*
 * Immutable record that returns one collection forecast entry: its amounts and dates, optional
 * customer and invoice details, and tracking fields. Every property is init-only, so values are
 * fixed once the record is built.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment
{
    public sealed record CollectionForecastResponse
    {
        public int Id { get; init; }
        public int CompanyId { get; init; }
        public int? CustomerId { get; init; }
        public string? CustomerName { get; init; }
        public DateOnly ForecastDate { get; init; }
        public decimal ExpectedAmount { get; init; }
        public int? InvoiceId { get; init; }
        public string? InvoiceNo { get; init; }
        public DateOnly? DueDate { get; init; }
        public string? Remarks { get; init; }
        public bool IsActive { get; init; }

        /// <summary>
        /// If an initializer leaves them unset, SourceType is "Manual" and Status is "Pending"
        /// rather than null.
        /// </summary>
        public string SourceType { get; init; } = "Manual";
        public int? SourceId { get; init; }
        public decimal ReceivedAmount { get; init; }
        public decimal PendingAmount { get; init; }
        public string Status { get; init; } = "Pending";
        public bool IsSystemGenerated { get; init; }
        public bool IsManualOverride { get; init; }
        public decimal? OriginalAmount { get; init; }
        public string? Priority { get; init; }
        public string? FollowUpStatus { get; init; }
        public DateOnly? ReminderDate { get; init; }
        public DateTime? ModifiedOn { get; init; }
        public string? ModifiedBy { get; init; }
        /// <summary>
        /// Record equality compares this array by reference, so two responses holding equal bytes
        /// in separate arrays are not equal.
        /// </summary>
        public byte[]? RowVersion { get; init; }
    }
}
