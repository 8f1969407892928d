/*
 * Immutable input for editing an opening balance, with the create request's fields plus a row
 * version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product;

public sealed record UpdateProductOpeningBalanceRequest
{
    public int WarehouseId { get; init; }
    public int FinancialYearId { get; init; }
    public decimal OpeningQuantity { get; init; }
    public decimal OpeningRate { get; init; }
    public decimal OpeningValue { get; init; }
    /// <summary>
    /// Has no initializer, so an omitted flag is false, unlike the create request's default of
    /// true.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
