/*
 * Holds the values a caller supplies for one sales credit note line, as an immutable record set by
 * object initializers. Quantities, rates, tax amounts and net amount all arrive precomputed,
 * because nothing here derives or checks them.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Request DTO for creating a Sales Credit Note line item.
/// </summary>
public sealed record CreateSalesCreditNoteLineRequest
{
    public int SortOrder { get; init; }

    public int ProductId { get; init; }
    public string? Description { get; init; }

    /// <summary>
    /// These nullable ids may be left null, unlike ProductId, which becomes 0 when omitted.
    /// </summary>
    public int? HsnSacId { get; init; }
    public int? UomId { get; init; }

    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }

    public int? TaxCodeId { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NetAmount { get; init; }

    /// <summary>
    /// Defaults to true, so a request that omits this flag creates an active line.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
