using System;

namespace GalvoTro.Accounting.Model.DTOs.Inventory {
    /// <summary>
    /// List read model for the stock valuation "Saved runs" grid: one saved valuation
    /// snapshot row with its product name, warehouse, financial year and snapshot date.
    /// Id is the saved snapshot row's own identity.
    /// </summary>
    public sealed record StockValuationSnapshotListItem {
        /// <summary>
        /// Record equality compares every property, not just Id.
        /// </summary>
        public int Id { get; init; }
        public string ProductName { get; init; }
        public string WarehouseName { get; init; }
        public string FinancialYearName { get; init; }
        /// <summary>
        /// DateOnly holds no time of day or zone, so snapshots compare as plain calendar days.
        /// </summary>
        public DateOnly SnapshotDate { get; init; }
        public decimal Quantity { get; init; }
        public decimal TotalValue { get; init; }
        public string ValuationMethod { get; init; }
        public bool IsActive { get; init; }
    }
}
