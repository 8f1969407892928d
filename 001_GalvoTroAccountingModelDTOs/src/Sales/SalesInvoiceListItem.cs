/*
 * Immutable row for one sales invoice, holding its IDs, dates, customer, money totals and three
 * status strings. Every property is init-only, so it is set once in an object initializer.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesInvoiceListItem
{
    public int Id { get; init; }

    /// <summary>
    /// The null! default only silences nullable warnings, so the string stays null unless an
    /// initializer assigns it.
    /// </summary>
    public string DocumentNo { get; init; } = null!;

    public DateOnly DocumentDate { get; init; }

    public int CustomerId { get; init; }

    public string CustomerName { get; init; } = null!;

    public decimal GrandTotal { get; init; }

    public decimal TaxableAmount { get; init; }

    public decimal TotalTaxAmount { get; init; }

    public decimal PaidAmount { get; init; }

    public decimal BalanceAmount { get; init; }

    public string SettlementStatus { get; init; } = null!;

    public string DocumentStatus { get; init; } = null!;

    public string PostingStatus { get; init; } = null!;

    public DateOnly? DueDate { get; init; }

    public bool IsActive { get; init; }
}
