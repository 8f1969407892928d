/*
 * One row of a product's stock ledger: a dated transaction with in and out quantities, a balance
 * quantity, a rate, an amount and a warehouse name.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record StockLedgerItem
{
    /// <summary>
    /// Unlike the int ids in the request types, the transaction id is a long.
    /// </summary>
    public long TransactionId { get; init; }
    public DateTime TransactionDate { get; init; }
    public string TransactionType { get; init; } = null!;
    /// <summary>
    /// The reference fields and the remarks are nullable, so a row may carry no source document.
    /// </summary>
    public string? ReferenceDocumentType { get; init; }
    public string? ReferenceDocumentNo { get; init; }
    public decimal InQuantity { get; init; }
    public decimal OutQuantity { get; init; }
    public decimal BalanceQuantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Amount { get; init; }
    public string WarehouseName { get; init; } = null!;
    public string? Remarks { get; init; }
}
