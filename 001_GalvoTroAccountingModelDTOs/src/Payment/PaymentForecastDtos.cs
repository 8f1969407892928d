/*
 * Immutable, init-only records for payment forecasts: one holds the fields a caller supplies to
 * change a forecast, the other a summary row that adds vendor name, source, paid and pending
 * amounts and status.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record UpdatePaymentForecastRequest
{
    public int? VendorId { get; init; }
    public DateOnly ForecastDate { get; init; }
    public decimal ExpectedAmount { get; init; }
    public int? InvoiceId { get; init; }
    public string? InvoiceNo { get; init; }
    public DateOnly? DueDate { get; init; }
    public string? Remarks { get; init; }
    public string? Priority { get; init; }
    public string? FollowUpStatus { get; init; }
    public DateOnly? ReminderDate { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record PaymentForecastListItem
{
    public int Id { get; init; }
    public string? VendorName { get; init; }
    public DateOnly ForecastDate { get; init; }
    public decimal ExpectedAmount { get; init; }
    public DateOnly? DueDate { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Defaults to "Manual" when an initializer leaves it unset.
    /// </summary>
    public string SourceType { get; init; } = "Manual";
    public int? SourceId { get; init; }
    public decimal PaidAmount { get; init; }
    /// <summary>
    /// Stored as given, not computed from ExpectedAmount and PaidAmount, so whoever fills the
    /// record keeps the three consistent.
    /// </summary>
    public decimal PendingAmount { get; init; }
    /// <summary>
    /// Defaults to "Pending" when an initializer leaves it unset.
    /// </summary>
    public string Status { get; init; } = "Pending";
    public bool IsSystemGenerated { get; init; }
    public bool IsManualOverride { get; init; }
}
