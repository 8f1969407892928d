/*
 * Read shape for a stored receipt. It adds the Id, a PaymentId and the customer's name to the
 * fields a caller supplies on create.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record ReceiptEntryResponse
{
    public int Id { get; init; }
    public int PaymentId { get; init; }
    public int CustomerId { get; init; }
    public string CustomerName { get; init; } = default!;
    public decimal ReceiptAmount { get; init; }
    public DateOnly ReceiptDate { get; init; }

    public string ReceiptMode { get; init; } = default!;
    public string? InstrumentNo { get; init; }
    public DateOnly? InstrumentDate { get; init; }

    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// default! only silences the nullable warning, so this can still be null if never set.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
