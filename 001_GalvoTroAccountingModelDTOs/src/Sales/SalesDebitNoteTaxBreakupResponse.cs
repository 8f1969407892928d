namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Response DTO for Sales Debit Note Tax Breakup.
/// </summary>
public sealed record SalesDebitNoteTaxBreakupResponse
{
    /// <summary>
    /// Gets or sets the unique identifier.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Gets or sets the Sales Debit Note ID.
    /// </summary>
    public int SalesDebitNoteId { get; init; }

    /// <summary>
    /// Gets or sets the Tax Code ID.
    /// </summary>
    public int TaxCodeId { get; init; }

    /// <summary>
    /// Gets or sets the Tax Code Name (from navigation).
    /// </summary>
    public string TaxCodeName { get; init; } = null!;

    /// <summary>
    /// Gets or sets the Tax Percentage.
    /// </summary>
    public decimal TaxPercentage { get; init; }

    /// <summary>
    /// Gets or sets the Taxable Amount.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Gets or sets the CGST Amount.
    /// </summary>
    public decimal CgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the SGST Amount.
    /// </summary>
    public decimal SgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the IGST Amount.
    /// </summary>
    public decimal IgstAmount { get; init; }

    /// <summary>
    /// Gets or sets the CESS Amount.
    /// </summary>
    public decimal CessAmount { get; init; }

    /// <summary>
    /// Gets or sets the Total Tax Amount.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    /// <summary>
    /// Gets or sets the Is Active Status.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets or sets the Row Version.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
