/*
 * Immutable record holding one collection forecast row for listing: customer name, expected,
 * received and pending amounts, status, and its source and override flags, all set at
 * initialization.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record CollectionForecastListItem
{
    public int Id { get; init; }
    public string CustomerName { get; init; } = string.Empty;
    public DateOnly ForecastDate { get; init; }
    public decimal ExpectedAmount { get; init; }
    public DateOnly? DueDate { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// If an initializer leaves them unset, SourceType is "Manual" and Status is "Pending".
    /// </summary>
    public string SourceType { get; init; } = "Manual";
    public int? SourceId { get; init; }
    public decimal ReceivedAmount { get; init; }
    public decimal PendingAmount { get; init; }
    public string Status { get; init; } = "Pending";
    public bool IsSystemGenerated { get; init; }
    public bool IsManualOverride { get; init; }
}
