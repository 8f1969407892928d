/*
 * Immutable input for a new opening balance, tied to one warehouse and one financial year.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record CreateProductOpeningBalanceRequest
{
    public int WarehouseId { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningQuantity { get; init; }
    public decimal OpeningRate { get; init; }
    public decimal OpeningValue { get; init; }
    /// <summary>
    /// Defaults to true, so an omitted flag reads as active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
