/*
 * Immutable record of one purchase order's tax summary for a single tax code; its amounts are only
 * carried as initialized, and none are computed or checked here.
 */
namespace GalvoTro.Accounting.Model.DTOs.Purchase;

public sealed record PurchaseOrderTaxSummaryResponse
{
    public int Id { get; init; }
    public int PurchaseOrderId { get; init; }
    public int TaxCodeId { get; init; }
    public string TaxCodeName { get; init; } = default!;

    public decimal TaxPercentage { get; init; }
    public decimal TaxableAmount { get; init; }

    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }

    public bool IsActive { get; init; }
    /// <summary>
    /// default! only silences nullable warnings, so RowVersion stays null unless an initializer
    /// sets it.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
