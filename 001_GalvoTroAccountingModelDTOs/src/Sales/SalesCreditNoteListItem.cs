/*
 * Immutable summary row for one sales credit note in a list. default! only silences nullable
 * warnings, so these strings stay null unless the initializer sets them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesCreditNoteListItem
{
    public int Id { get; init; }

    public string DocumentNo { get; init; } = default!;

    public DateOnly DocumentDate { get; init; }

    public string CustomerName { get; init; } = default!;

    public string? OriginalInvoiceNo { get; init; }

    public decimal GrandTotal { get; init; }

    public string DocumentStatus { get; init; } = default!;

    public bool IsActive { get; init; }
}
