/*
 * Immutable record for one product's stock alert in one warehouse, with its quantities, thresholds
 * and alert type.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory
{
    public sealed record LowStockAlertItem
    {
        public int ProductId { get; init; }
        public string ProductCode { get; init; }
        public string ProductName { get; init; }
        public int WarehouseId { get; init; }
        public string WarehouseName { get; init; }
        public decimal CurrentQuantity { get; init; }
        public decimal ReservedQuantity { get; init; }
        public decimal AvailableQuantity { get; init; }
        /// <summary>
        /// Both thresholds are nullable, so either may be left unset.
        /// </summary>
        public decimal? ReorderLevel { get; init; }
        public decimal? MinStockLevel { get; init; }
        /// <summary>
        /// Plain text, not an enum.
        /// </summary>
        public string AlertType { get; init; }
    }
}
