/*
 * Input shape for recording a customer receipt. It has no Id or RowVersion, and IsActive starts
 * true unless the caller sets it.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record CreateReceiptEntryRequest
{
    public int CustomerId { get; init; }
    public decimal ReceiptAmount { get; init; }
    public DateOnly ReceiptDate { get; init; }

    public string ReceiptMode { get; init; } = default!;
    public string? InstrumentNo { get; init; }
    public DateOnly? InstrumentDate { get; init; }

    public string? Remarks { get; init; }
    public bool IsActive { get; init; } = true;
}
