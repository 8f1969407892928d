/*
 * Immutable record holding a receipt row's summary values, each set only during object
 * initialization through init accessors.
 */
namespace GalvoTro.Accounting.Model.DTOs.Payment;

public sealed record ReceiptEntryListItem
{
    public int Id { get; init; }

    public string CustomerName { get; init; }

    public decimal ReceiptAmount { get; init; }

    public DateOnly ReceiptDate { get; init; }

    public string ReceiptMode { get; init; }

    public bool IsActive { get; init; }
}
