/*
 * Immutable records for a sales order charge: a full response, create and update request bodies,
 * and a lighter list item. Requests omit Id, SalesOrderId and the display names, and only the
 * response and update shapes carry RowVersion, so an update can send back the bytes read from a
 * response.
 */
#nullable enable

namespace GalvoTro.Accounting.Model.DTOs.Sales;

public sealed record SalesOrderChargeResponse
{
    public int Id { get; init; }
    public int SalesOrderId { get; init; }
    public int ChargeTypeId { get; init; }
    /// <summary>
    /// The null! only silences nullable warnings; the string stays null unless an initializer sets
    /// it.
    /// </summary>
    public string ChargeTypeName { get; init; } = null!;
    public string ChargeName { get; init; } = null!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}

public sealed record CreateSalesOrderChargeRequest
{
    public int ChargeTypeId { get; init; }
    public string ChargeName { get; init; } = null!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    /// <summary>
    /// Null means no tax code, and nothing here ties it to IsTaxable.
    /// </summary>
    public int? TaxCodeId { get; init; }
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateSalesOrderChargeRequest
{
    public int ChargeTypeId { get; init; }
    public string ChargeName { get; init; } = null!;
    public decimal ChargeAmount { get; init; }
    public bool IsTaxable { get; init; }
    public int? TaxCodeId { get; init; }
    public decimal TaxAmount { get; init; }
    /// <summary>
    /// Unlike the create request, an update that omits IsActive gets false, the bool default, not
    /// true.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = null!;
}

/// <summary>
/// Lighter list-item shape.
/// </summary>
public sealed record SalesOrderChargeListItem
{
    public int Id { get; init; }
    public string ChargeName { get; init; } = null!;
    public decimal ChargeAmount { get; init; }
    public decimal TaxAmount { get; init; }
    public bool IsActive { get; init; }
}
