/*
 * Immutable records carrying stock transaction data: one holds the fields a caller sends to change
 * a transaction, the other a flattened row for listings, with product and warehouse names instead
 * of their ids.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record UpdateStockTransactionRequest
{
    public int? BranchId { get; init; }
    public int? FinancialYearId { get; init; }

    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    public int? StockLocationId { get; init; }

    /// <summary>
    /// The null! initializer only silences nullable warnings and leaves no real value, so whoever
    /// builds the request must set it.
    /// </summary>
    public string TransactionType { get; init; } = null!;
    public DateTime TransactionDate { get; init; }

    public string? ReferenceDocumentType { get; init; }
    public int? ReferenceDocumentId { get; init; }
    public string? ReferenceDocumentNo { get; init; }

    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    /// <summary>
    /// Amount is carried as given; the record does not derive it from Quantity times Rate.
    /// </summary>
    public decimal Amount { get; init; }

    public decimal? BalanceQuantity { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}

public sealed record StockTransactionListItem
{
    public long Id { get; init; }

    /// <summary>
    /// These names follow the same null! rule as TransactionType and must be filled when the row is
    /// built.
    /// </summary>
    public string ProductName { get; init; } = null!;
    public string WarehouseName { get; init; } = null!;

    public string TransactionType { get; init; } = null!;
    public DateTime TransactionDate { get; init; }

    public string? ReferenceDocumentNo { get; init; }

    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal Amount { get; init; }

    public bool IsActive { get; init; }
}
