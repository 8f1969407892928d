/*
 * Edit shape for an existing receipt: the create fields plus RowVersion. IsActive has no
 * initializer here, so it is false unless sent.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record UpdateReceiptEntryRequest
{
    public int CustomerId { get; init; }
    public decimal ReceiptAmount { get; init; }
    public DateOnly ReceiptDate { get; init; }

    public string ReceiptMode { get; init; } = default!;
    public string? InstrumentNo { get; init; }
    public DateOnly? InstrumentDate { get; init; }

    public string? Remarks { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}
