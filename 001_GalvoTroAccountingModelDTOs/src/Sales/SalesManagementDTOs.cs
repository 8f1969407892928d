/*
 * Defines two immutable data shapes for sales dispatches: an update request that refers to related
 * records by id, and a list row that shows names instead. Both are sealed records with init-only
 * properties, so values are set only at construction or copied with a with-expression.
 */
using System;

namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Update request DTO for <c>SalesDispatch</c>.
/// </summary>
public sealed record UpdateSalesDispatchRequest
{
    public int? BranchId { get; init; }
    public string DocumentNo { get; init; }
    /// <summary>
    /// Left unset, this is DateOnly.MinValue; nothing here forces a caller to supply it.
    /// </summary>
    public DateOnly DocumentDate { get; init; }
    public int? SalesOrderId { get; init; }
    public int CustomerId { get; init; }
    public int? WarehouseId { get; init; }
    public string? DispatchStatus { get; init; }
    public string? TransporterName { get; init; }
    public string? VehicleNo { get; init; }
    public string? Lrnumber { get; init; }
    public string? EwayBillNo { get; init; }
    public string? ShippingAddress { get; init; }
    public decimal? ShippingLatitude { get; init; }
    public decimal? ShippingLongitude { get; init; }
    public string? Notes { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two requests holding equal bytes in
    /// separate arrays are not equal.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

/// <summary>Read DTO for <c>SalesDispatch</c> list rows.</summary>
public sealed record SalesDispatchListItem
{
    public int Id { get; init; }
    public string DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    /// <summary>
    /// Holds a name where the update request holds CustomerId.
    /// </summary>
    public string? CustomerName { get; init; }
    public string? DispatchStatus { get; init; }
    public string? TransporterName { get; init; }
    /// <summary>
    /// This and DeliveredOn appear only on the list row, not in the update request.
    /// </summary>
    public DateTime? DispatchedOn { get; init; }
    public DateTime? DeliveredOn { get; init; }
    public string? WarehouseName { get; init; }
    public string? VehicleNo { get; init; }
    public string? Lrnumber { get; init; }
    public string? EwayBillNo { get; init; }
    public bool IsActive { get; init; }
}
