using System;

namespace GalvoTro.Accounting.Model.DTOs.Pos
{
    /// <summary>
    /// Admin create / update payload for a counter row. Validation lives on
    /// the server — this DTO carries no FluentValidation rules.
    /// </summary>
    public sealed record SavePosCounterRequest
    {
        public string CounterCode { get; init; } = "";
        public string CounterName { get; init; } = "";
        public int? BranchId { get; init; }
        public int? WarehouseId { get; init; }
        public int? CashAccountId { get; init; }
        public int? BankAccountId { get; init; }
        /// <summary>
        /// Non-nullable, so leaving it out of a payload sends false.
        /// </summary>
        public bool PricesIncludeTax { get; init; }
        /// <summary>
        /// Nullable, unlike PricesIncludeTax, so an omitted flag arrives as null and can be told
        /// apart from an explicit false.
        /// </summary>
        public bool? AllowNegativeStock { get; init; }
        public bool? AllowRateChange { get; init; }
        public bool? AllowQuickAdd { get; init; }
        public string? BillType { get; init; }
        public string? UpiId { get; init; }
        public string? UpiName { get; init; }

        /// <summary>
        /// References the global <c>UpiAccounts</c> registry by Id (slice 9).
        /// The counter's legacy <see cref="UpiId"/> / <see cref="UpiName"/>
        /// free-text fields are retained alongside it as read-only fallbacks
        /// for legacy rows. Null clears the link.
        /// </summary>
        public int? UpiAccountId { get; init; }

        // Scale integration (slice 65.2). Nullable so a partial update
        // (the existing admin SPA that predates this slice) preserves
        // the current values instead of wiping them.
        public string? ScaleMode { get; init; }
        public string? ScalePrefix { get; init; }

        /// <summary>
        /// Defaults to true, so a payload that omits IsActive deserializes as active rather than as
        /// false.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }
}
