namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Lightweight DTO representing a Sales Debit Note line item in list views.
/// Contains only essential fields for efficient list rendering.
/// </summary>
public sealed record SalesDebitNoteLineListItem
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets or sets the sort order.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Gets or sets the product name.
    /// </summary>
    public string ProductName { get; init; } = null!;

    /// <summary>
    /// Gets or sets the description.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Gets or sets the HSN/SAC code.
    /// </summary>
    public string? HsnSacCode { get; init; }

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
}
