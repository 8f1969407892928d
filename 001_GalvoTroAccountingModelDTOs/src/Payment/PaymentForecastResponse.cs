using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Represents the response returned when querying or creating a payment forecast.
/// </summary>
public sealed record PaymentForecastResponse
{
    /// <summary>
    /// Gets the unique identifier of the payment forecast.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets the unique identifier of the company associated with this payment forecast.
    /// </summary>
    public int CompanyId { get; init; }

    /// <summary>
    /// Gets the unique identifier of the vendor associated with this payment forecast.
    /// Can be null if the forecast is for a general expense or not tied to a specific vendor.
    /// </summary>
    public int? VendorId { get; init; }

    /// <summary>
    /// Gets the name of the vendor associated with this payment forecast.
    /// </summary>
    public string? VendorName { get; init; }

    /// <summary>
    /// Gets the expected date of payment.
    /// </summary>
    public DateOnly ForecastDate { get; init; }

    /// <summary>
    /// Gets the expected amount to be paid.
    /// </summary>
    public decimal ExpectedAmount { get; init; }

    /// <summary>
    /// Gets the unique identifier of the pending invoice associated with this payment forecast.
    /// Can be null if the forecast is for an expense or other obligation not tied to an invoice.
    /// </summary>
    public int? InvoiceId { get; init; }

    /// <summary>
    /// Gets the number or reference of the pending invoice.
    /// </summary>
    public string? InvoiceNo { get; init; }

    /// <summary>
    /// Gets the due date of the pending invoice.
    /// </summary>
    public DateOnly? DueDate { get; init; }

    /// <summary>
    /// Gets the remarks or description of the payment forecast.
    /// </summary>
    public string? Remarks { get; init; }

    /// <summary>
    /// Gets whether the payment forecast is active.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets the source type of the payment forecast (e.g., 'Manual', 'Invoice', 'PO', 'Expense', 'GRN').
    /// </summary>
    public string SourceType { get; init; } = "Manual";

    /// <summary>
    /// Gets the unique identifier of the source document.
    /// </summary>
    public int? SourceId { get; init; }

    /// <summary>
    /// Gets the amount already paid against this forecast.
    /// </summary>
    public decimal PaidAmount { get; init; }

    /// <summary>
    /// Gets the remaining amount expected to be paid against this forecast.
    /// </summary>
    public decimal PendingAmount { get; init; }

    /// <summary>
    /// Gets the status of the payment forecast (e.g., 'Pending', 'PartiallyPaid', 'Paid', 'Overdue', 'Cancelled').
    /// </summary>
    public string Status { get; init; } = "Pending";

    /// <summary>
    /// Gets a value indicating whether the forecast was system generated (auto-created) or manual.
    /// </summary>
    public bool IsSystemGenerated { get; init; }

    /// <summary>
    /// Gets a value indicating whether the forecast was manually overridden.
    /// </summary>
    public bool IsManualOverride { get; init; }

    /// <summary>
    /// Gets the original amount prior to any adjustments or overrides.
    /// </summary>
    public decimal? OriginalAmount { get; init; }

    /// <summary>
    /// Gets the priority level assigned to the forecast (e.g., 'High', 'Medium', 'Low').
    /// </summary>
    public string? Priority { get; init; }

    /// <summary>
    /// Gets the follow-up status (e.g., 'Pending', 'Contacted', 'PromiseReceived', 'Completed').
    /// </summary>
    public string? FollowUpStatus { get; init; }

    /// <summary>
    /// Gets the date scheduled for the next reminder or check-in.
    /// </summary>
    public DateOnly? ReminderDate { get; init; }

    /// <summary>
    /// Gets the date and time when the record was last modified.
    /// </summary>
    public DateTime? ModifiedOn { get; init; }

    /// <summary>
    /// Gets the user who last modified the record.
    /// </summary>
    public string? ModifiedBy { get; init; }

    /// <summary>
    /// Gets the row version (timestamp) used for concurrency checks.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
