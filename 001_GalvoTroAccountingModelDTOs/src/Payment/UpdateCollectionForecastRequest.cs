/*
 * Immutable record carrying the editable fields of a collection forecast, from amount and dates to
 * follow-up details and active state.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record UpdateCollectionForecastRequest
{
    public int? CustomerId { get; init; }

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

    /// <summary>
    /// The null! initializer only silences the nullable warning; the array stays null unless the
    /// caller sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
