/*
 * Init-only record holding the values supplied to create a purchase order charge.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record CreatePurchaseOrderChargeRequest
{
    public int ChargeTypeId { get; init; }

    /// <summary>
    /// null! only silences nullability warnings; if never set, it stays null.
    /// </summary>
    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public bool IsTaxable { get; init; }

    public int? TaxCodeId { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }
}
