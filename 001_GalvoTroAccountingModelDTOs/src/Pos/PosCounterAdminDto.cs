using System.Linq;

namespace GalvoTro.Accounting.Model.DTOs.Pos
{
    /// <summary>
    /// Full counter record the admin screen edits. Mirrors `pos_counters`
    /// minus the timestamps, plus the friendly names for the navigation
    /// properties (warehouse / cash / bank) so the list view can show them
    /// without a second lookup.
    /// </summary>
    public sealed record PosCounterAdminDto
    {
        public int Id { get; init; }
        /// <summary>
        /// Empty-string defaults keep code and name non-null when a source omits them, so list
        /// views need no null checks.
        /// </summary>
        public string CounterCode { get; init; } = "";
        public string CounterName { get; init; } = "";
        public int? BranchId { get; init; }
        public int? WarehouseId { get; init; }
        public string? WarehouseName { get; init; }
        public int? CashAccountId { get; init; }
        public string? CashAccountName { get; init; }
        public int? BankAccountId { get; init; }
        public string? BankAccountName { get; init; }
        public bool PricesIncludeTax { get; init; }
        public bool AllowNegativeStock { get; init; }
        public bool AllowRateChange { get; init; }
        public bool AllowQuickAdd { get; init; }
        /// <summary>
        /// When the mapper or a JSON payload leaves BillType unset, the record reports TaxInvoice
        /// rather than null or an empty string.
        /// </summary>
        public string BillType { get; init; } = "TaxInvoice";
        public string? UpiId { get; init; }
        public string? UpiName { get; init; }

        // Scale integration (slice 65.2). Defaults mirror PosCounter —
        // Off mode keeps existing billing workflows unchanged.
        public string ScaleMode { get; init; } = "Off";
        /// <summary>
        /// Held as text, not a number, so the prefix digits stay exactly as configured, leading
        /// zeros included.
        /// </summary>
        public string ScalePrefix { get; init; } = "21";

        /// <summary>
        /// Global UPI account reference (slice 9). Resolved against the
        /// live registry; <c>null</c> when unset or pointing at a missing row.
        /// Surfaced separately from <see cref="UpiName"/> so the admin
        /// screen's status pill can flag stale references.
        /// </summary>
        public int? UpiAccountId { get; init; }

        public bool IsActive { get; init; }
        public bool HasOpenSession { get; init; }
        public int NextBillNo { get; init; }
    }
}
