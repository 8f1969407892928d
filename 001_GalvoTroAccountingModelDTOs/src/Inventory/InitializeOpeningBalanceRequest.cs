/*
 * Carries what is needed to set a product's starting stock in one warehouse, with an optional
 * financial year and branch.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record InitializeOpeningBalanceRequest
{
    public int ProductId { get; init; }

    public int WarehouseId { get; init; }

    public int? FinancialYearId { get; init; }

    public int? BranchId { get; init; }

    public DateOnly OpeningDate { get; init; }

    public decimal OpeningQuantity { get; init; }

    public decimal OpeningRate { get; init; }
}
