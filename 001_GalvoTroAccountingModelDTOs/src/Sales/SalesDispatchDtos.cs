/*
 * Two immutable records carry sales dispatch data: one describes an existing dispatch, the other
 * the fields a caller sends to create one. The create request leaves out Id, CompanyId, the
 * customer, warehouse and order names, the dispatch and delivery timestamps and RowVersion, which
 * only the response carries.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesDispatchResponse
{
    public int Id { get; init; }
    public int CompanyId { get; init; }
    public int? BranchId { get; init; }
    public string? DocumentNo { get; init; }
    public DateOnly DocumentDate { get; init; }
    public int? SalesOrderId { get; init; }
    public string? SalesOrderNo { get; init; }
    public int CustomerId { get; init; }
    public string? CustomerName { get; init; }
    public int? WarehouseId { get; init; }
    public string? WarehouseName { get; init; }
    public string? DispatchStatus { get; init; }
    public string? TransporterName { get; init; }
    public string? VehicleNo { get; init; }
    public string? Lrnumber { get; init; }
    public string? EwayBillNo { get; init; }
    public string? ShippingAddress { get; init; }
    public decimal? ShippingLatitude { get; init; }
    public decimal? ShippingLongitude { get; init; }
    public DateTime? DispatchedOn { get; init; }
    public DateTime? DeliveredOn { get; init; }
    public string? Notes { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, so two responses holding identical bytes
    /// in separate arrays are not equal.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateSalesDispatchRequest
{
    public int? BranchId { get; init; }
    public string? DocumentNo { get; init; }
    /// <summary>
    /// Not nullable, so an omitted date arrives as default(DateOnly) rather than null.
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
    /// <summary>
    /// If the caller leaves this unset, the new dispatch starts active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
