namespace GalvoTro.Accounting.Model.DTOs.Purchase;

/// <summary>
/// Lightweight list item DTO for purchase debit note grid display.
/// </summary>
public sealed record PurchaseDebitNoteListItem
{
    /// <summary>
    /// With no array or list members, equality is by value: two rows with identical fields compare
    /// equal.
    /// </summary>
    public int Id { get; init; }

    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public string VendorName { get; init; } = null!;

    public string? OriginalInvoiceNo { get; init; }

    public decimal GrandTotal { get; init; }

    public string DocumentStatus { get; init; } = null!;

    public bool IsActive { get; init; }
}
