/*
 * Immutable row for a purchase invoice list, carrying identity, vendor, dates, amounts and status
 * text; as a sealed record with init-only properties, instances compare by value and are set only
 * through object initializers.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseInvoiceListItem
{
    public int Id { get; init; }

    /// <summary>
    /// The default! initializer only silences nullable warnings, so this stays null unless an
    /// initializer sets it.
    /// </summary>
    public string DocumentNo { get; init; } = default!;

    public DateOnly DocumentDate { get; init; }

    /// <summary>
    /// Null means no due date is recorded.
    /// </summary>
    public DateOnly? DueDate { get; init; }

    public int VendorId { get; init; }

    public string? VendorInvoiceNo { get; init; }

    public string VendorName { get; init; } = default!;

    public decimal GrandTotal { get; init; }

    public decimal TaxableAmount { get; init; }

    public decimal TotalTaxAmount { get; init; }

    public decimal PaidAmount { get; init; }

    public decimal BalanceAmount { get; init; }

    public string SettlementStatus { get; init; } = default!;

    public string DocumentStatus { get; init; } = default!;

    public string PostingStatus { get; init; } = default!;

    public bool IsActive { get; init; }
}
