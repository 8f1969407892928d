/*
 * Init-only record with the create request's charge fields plus a row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record UpdatePurchaseOrderChargeRequest
{
    public int ChargeTypeId { get; init; }

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// Equality compares this array by reference, so equal bytes alone don't make two requests
    /// equal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
