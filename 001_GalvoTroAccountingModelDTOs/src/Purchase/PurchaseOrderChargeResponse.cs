/*
 * Init-only record returning a stored purchase order charge, with display names for its charge
 * type and tax code alongside their ids.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseOrderChargeResponse
{
    public int Id { get; init; }

    public int PurchaseOrderId { get; init; }

    public int ChargeTypeId { get; init; }

    public string ChargeTypeName { get; init; } = null!;

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }

    public string? TaxCodeName { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Record equality compares this array by reference, not by its bytes.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
