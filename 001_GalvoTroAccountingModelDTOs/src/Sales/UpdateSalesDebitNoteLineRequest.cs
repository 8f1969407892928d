namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// DTO for updating an existing Sales Debit Note line.
/// </summary>
public sealed record UpdateSalesDebitNoteLineRequest
{
    /// <summary>
    /// Gets or sets the sort order.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Gets or sets the product ID.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string Description { get; init; } = null!;

    /// <summary>
    /// Gets or sets the HSN/SAC ID.
    /// </summary>
    public int? HsnSacId { get; init; }

    /// <summary>
    /// Gets or sets the UOM ID.
    /// </summary>
    public int? UomId { get; init; }

    /// <summary>
    /// Gets or sets the quantity.
    /// </summary>
    public decimal Quantity { get; init; }

    /// <summary>
    /// Gets or sets the rate.
    /// </summary>
    public decimal Rate { get; init; }

    /// <summary>
    /// Gets or sets the taxable amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets or sets the tax code ID.
    /// </summary>
    public int? TaxCodeId { get; init; }

    /// <summary>
    /// Gets or sets the CGST amount.
    /// </summary>
    public decimal CgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the SGST amount.
    /// </summary>
    public decimal SgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the IGST amount.
    /// </summary>
    public decimal IgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the CESS amount.
    /// </summary>
    public decimal CessAmount { get; init; }

    /// <summary>
    /// Gets or sets the total tax amount.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    /// <summary>
    /// Gets or sets the net amount.
    /// </summary>
    public decimal NetAmount { get; init; }

    /// <summary>
    /// Gets or sets the active status.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets or sets the row version.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
