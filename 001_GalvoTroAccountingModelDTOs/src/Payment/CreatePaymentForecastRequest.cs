using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

/// <summary>
/// Represents the request payload for creating or updating a payment forecast.
/// </summary>
public sealed record CreatePaymentForecastRequest
{
    /// <summary>
    /// Gets the unique identifier of the vendor associated with this payment forecast.
    /// Can be null if the forecast is for a general expense or not tied to a specific vendor.
    /// </summary>
    public int? VendorId { get; init; }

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
    /// Gets the priority level assigned to the forecast (e.g., 'High', 'Medium', 'Low').
    /// </summary>
    public string? Priority { get; init; }

    /// <summary>
    /// Gets the date scheduled for the next reminder or check-in.
    /// </summary>
    public DateOnly? ReminderDate { get; init; }

    /// <summary>
    /// Gets whether the payment forecast is active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
