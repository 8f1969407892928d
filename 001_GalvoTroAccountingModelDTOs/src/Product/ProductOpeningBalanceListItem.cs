/*
 * Holds one read-only row of a product's opening balance, with warehouse and financial year given
 * by name rather than id.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record ProductOpeningBalanceListItem
{
    public int Id { get; init; }
    /// <summary>
    /// The null! initializer only silences nullability warnings; the string stays null until a
    /// value is set.
    /// </summary>
    public string WarehouseName { get; init; } = null!;
    public string FinancialYearName { get; init; } = null!;
    public decimal OpeningQuantity { get; init; }
    public decimal OpeningRate { get; init; }
    public decimal OpeningValue { get; init; }
    public bool IsActive { get; init; }
}
