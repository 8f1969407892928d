/*
 * Reports the result of setting an opening balance: the product and warehouse with their names,
 * the opening quantity, rate and value, the current quantity and a message.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory;

public sealed record InitializeOpeningBalanceResponse
{
    public int ProductId { get; init; }

    /// <summary>
    /// The null! default only silences nullable warnings, so whoever builds the response must set
    /// the name strings.
    /// </summary>
    public string ProductName { get; init; } = null!;

    public int WarehouseId { get; init; }

    public string WarehouseName { get; init; } = null!;

    public decimal OpeningQuantity { get; init; }

    public decimal OpeningRate { get; init; }

    public decimal OpeningValue { get; init; }

    public decimal CurrentQuantity { get; init; }

    public string Message { get; init; } = null!;
}
