/*
 * Init-only record with a reduced set of charge fields, leaving out the type, tax code and row
 * version details.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseOrderChargeListItem
{
    public int Id { get; init; }

    public string ChargeName { get; init; } = null!;

    public decimal ChargeAmount { get; init; }

    public decimal TaxAmount { get; init; }

    public bool IsActive { get; init; }
}
