using System;

namespace GalvoTro.Accounting.Model.DTOs.DocumentStock
{
    /// <summary>
    /// Un registro del historial de cambios de estatus.
    /// </summary>
    public sealed record DocumentStatusHistoryListItem
    {
        public int Id { get; init; }
        public string EntityType { get; init; } = default!;
        public int EntityId { get; init; }
        public string DocumentNo { get; init; } = default!;
        public string ToStatus { get; init; } = default!;
        public DateTime ChangedOn { get; init; }
        /// <summary>
        /// May be null, while every other text field here is declared non-null.
        /// </summary>
        public string? ChangedBy { get; init; }
    }

    /// <summary>
    /// Representa una ubicación de almacén dentro del módulo de Inventario.
    /// </summary>
    public sealed record StockLocationResponse
    {
        public int Id { get; init; }
        public int WarehouseId { get; init; }
        public string WarehouseName { get; init; } = default!;
        public string LocationCode { get; init; } = default!;
        public string LocationName { get; init; } = default!;
        public bool IsActive { get; init; }
        /// <summary>
        /// default! only silences the nullability warning; when no value is set, the array is still
        /// null.
        /// </summary>
        public byte[] RowVersion { get; init; } = default!;
    }

    /// <summary>
    /// Request para crear una nueva ubicación de almacén.
    /// </summary>
    public sealed record CreateStockLocationRequest
    {
        public int WarehouseId { get; init; }
        public string LocationCode { get; init; } = default!;
        public string LocationName { get; init; } = default!;
        /// <summary>
        /// New locations start active unless the caller sets otherwise.
        /// </summary>
        public bool IsActive { get; init; } = true;
    }

    /// <summary>
    /// Request para actualizar una ubicación existente.
    /// </summary>
    public sealed record UpdateStockLocationRequest
    {
        public int WarehouseId { get; init; }
        public string LocationCode { get; init; } = default!;
        public string LocationName { get; init; } = default!;
        /// <summary>
        /// Unlike the create request, this has no default, so an update that leaves IsActive unset
        /// sends false.
        /// </summary>
        public bool IsActive { get; init; }
        /// <summary>
        /// As in the response, default! leaves this null when no value is set.
        /// </summary>
        public byte[] RowVersion { get; init; } = default!;
    }

    /// <summary>
    /// Item de la lista (GridTab) de ubicaciones.
    /// </summary>
    public sealed record StockLocationListItem
    {
        public int Id { get; init; }
        public string WarehouseName { get; init; } = default!;
        public string LocationCode { get; init; } = default!;
        public string LocationName { get; init; } = default!;
        public bool IsActive { get; init; }
    }
}
