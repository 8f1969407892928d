/*
 * Immutable record of quantity and value totals for one warehouse, used as the element type of the
 * dashboard's WarehouseSummaries list.
 */
namespace GalvoTro.Accounting.Model.DTOs.Inventory
{
    public sealed record WarehouseStockSummary
    {
        public int WarehouseId { get; init; }
        public string WarehouseName { get; init; }
        public decimal TotalCurrentQty { get; init; }
        public decimal TotalReservedQty { get; init; }
        public decimal TotalAvailableQty { get; init; }
        public decimal TotalStockValue { get; init; }
        /// <summary>
        /// An int count, while quantities and values are decimal.
        /// </summary>
        public int ProductCount { get; init; }
    }
}
