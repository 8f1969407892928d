/*
 * Immutable output for one opening balance, adding its id, product id, display names and row
 * version to the request fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductOpeningBalanceResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public int WarehouseId { get; init; }
    /// <summary>
    /// Nullable, unlike the ids beside it.
    /// </summary>
    public string? WarehouseName { get; init; }
    public int FinancialYearId { get; init; }
    public string? FinancialYearName { get; init; }
    public decimal OpeningQuantity { get; init; }
    public decimal OpeningRate { get; init; }
    public decimal OpeningValue { get; init; }
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
