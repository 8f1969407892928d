/*
 * Defines immutable, init-only record shapes for a product's per-warehouse stock settings. There
 * is one shape for returning a single setting, one for creating a setting, one for updating it,
 * and a slimmer one for list rows. The stock levels and the default location are nullable, so each
 * can be left unset on its own.
 */
namespace GalvoTro.Accounting.Model.DTOs.Product
{
    public sealed record ProductWarehouseSettingResponse
    {
        public int Id { get; init; }

        public int ProductId { get; init; }

        public int WarehouseId { get; init; }

        public string? WarehouseName { get; init; }

        public decimal? ReorderLevel { get; init; }

        public decimal? MinStockLevel { get; init; }

        public decimal? MaxStockLevel { get; init; }

        public int? DefaultLocationId { get; init; }

        public string? DefaultLocationName { get; init; }

        public bool IsActive { get; init; }

        /// <summary>
        /// Record equality compares this array by reference, so two responses holding identical
        /// RowVersion bytes in separate arrays are not equal.
        /// </summary>
        public byte[]? RowVersion { get; init; }
    }

    public sealed record CreateProductWarehouseSettingRequest
    {
        public int WarehouseId { get; init; }

        public decimal? ReorderLevel { get; init; }

        public decimal? MinStockLevel { get; init; }

        public decimal? MaxStockLevel { get; init; }

        public int? DefaultLocationId { get; init; }

        /// <summary>
        /// Defaults to true when the caller omits it. The update request has no such initializer,
        /// so an omitted IsActive there is false.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }

    public sealed record UpdateProductWarehouseSettingRequest
    {
        public int WarehouseId { get; init; }

        public decimal? ReorderLevel { get; init; }

        public decimal? MinStockLevel { get; init; }

        public decimal? MaxStockLevel { get; init; }

        public int? DefaultLocationId { get; init; }

        public bool IsActive { get; init; }

        public byte[]? RowVersion { get; init; }
    }

    public sealed record ProductWarehouseSettingListItem
    {
        public int Id { get; init; }

        public int WarehouseId { get; init; }

        public string? WarehouseName { get; init; }

        public decimal? ReorderLevel { get; init; }

        public decimal? MinStockLevel { get; init; }

        public decimal? MaxStockLevel { get; init; }

        public bool IsActive { get; init; }

        public byte[]? RowVersion { get; init; }
    }
}
