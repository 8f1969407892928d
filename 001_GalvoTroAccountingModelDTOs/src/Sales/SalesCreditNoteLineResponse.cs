/*
 * Returns one stored sales credit note line as an immutable record. Each referenced id sits beside
 * a display value such as product name, HSN/SAC code or tax code name, next to the same amount
 * fields the create request carries.
 */
namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Response DTO for a Sales Credit Note line item.
/// </summary>
public sealed record SalesCreditNoteLineResponse
{
    public int Id { get; init; }
    public int SalesCreditNoteId { get; init; }
    public int SortOrder { get; init; }

    // Product
    public int ProductId { get; init; }
    /// <summary>
    /// default! only silences the nullable warning; the value stays null unless an initializer sets
    /// it.
    /// </summary>
    public string ProductName { get; init; } = default!;
    public string? Description { get; init; }

    // HSN/SAC
    public int? HsnSacId { get; init; }
    public string? HsnSacCode { get; init; }

    // Quantity & Rate
    public int? UomId { get; init; }
    public decimal Quantity { get; init; }
    public decimal Rate { get; init; }
    public decimal TaxableAmount { get; init; }

    // Tax
    public int? TaxCodeId { get; init; }
    public string? TaxCodeName { get; init; }
    public decimal CgstAmount { get; init; }
    public decimal SgstAmount { get; init; }
    public decimal IgstAmount { get; init; }
    public decimal CessAmount { get; init; }
    public decimal TotalTaxAmount { get; init; }

    // Net Amount
    public decimal NetAmount { get; init; }

    /// <summary>
    /// No default here, so this is false unless set, unlike the request's true.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// Also null unless set; as an array, record equality compares its reference, not its bytes.
    /// </summary>
    public byte[] RowVersion { get; init; } = default!;
}
