/*
 * Record gathering stock counts, a total value and per-warehouse summaries for a dashboard.
 */
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Inventory
{
    public sealed record StockDashboardDto
    {
        public int TotalTrackedProducts { get; init; }
        public int TotalWarehouses { get; init; }
        public decimal TotalStockValue { get; init; }
        public int LowStockCount { get; init; }
        public int OutOfStockCount { get; init; }
        public int NegativeStockCount { get; init; }
        /// <summary>
        /// Starts as an empty list rather than null, and the list itself stays mutable.
        /// </summary>
        public List<WarehouseStockSummary> WarehouseSummaries { get; init; } = new();
    }
}
