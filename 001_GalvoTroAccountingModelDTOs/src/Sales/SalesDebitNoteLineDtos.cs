// ============================================================
// MODULE: Sales - Debit Note (Lines)
// PURPOSE: Line DTOs used by Sales Debit Note APIs.
//          These DTOs represent database data mapped from
//          Sales.SalesDebitNote / Sales.SalesDebitNoteLine.
// NAMESPACE: GalvoTro.Accounting.Model.DTOs.Sales
// ============================================================

namespace GalvoTro.Accounting.Model.DTOs.Sales;

/// <summary>
/// Represents one saved DEBIT NOTE line inside a DEBIT NOTE response.
/// This includes product details, quantity, rate, taxable amount, GST amounts
/// and GST master data.
/// </summary>
public sealed record SalesDebitNoteLineResponse
{
    /// <summary>
    /// Stores the primary key of the DEBIT NOTE line from Sales.SalesDebitNoteLine.
    /// </summary>
    public int Id { get; init; }

    /// <summary>
    /// Stores the parent DEBIT NOTE ID to which this line belongs.
    /// </summary>
    public int SalesDebitNoteId { get; init; }

    /// <summary>
    /// Stores display order / visible number for this line inside the DEBIT NOTE.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Stores the product/item ID used in this DEBIT NOTE line.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Stores product name copied at the time of DEBIT NOTE save.
    /// </summary>
    public string ProductName { get; init; }

    /// <summary>
    /// Stores line description/remarks from the DEBIT NOTE UI.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Stores HSN/SAC master ID from Tax.HsnSac.
    /// </summary>
    public int? HsnSacId { get; init; }

    /// <summary>
    /// Stores HSN/SAC code copied from Tax.HsnSac.
    /// </summary>
    public string? HsnSacCode { get; init; }

    /// <summary>
    /// Stores unit of measurement ID from Tax.Uom.
    /// </summary>
    public int? UomId { get; init; }

    /// <summary>
    /// Stores the line quantity.
    /// </summary>
    public decimal Quantity { get; init; }

    /// <summary>
    /// Stores rate per quantity before GST.
    /// </summary>
    public decimal Rate { get; init; }

    /// <summary>
    /// Stores taxable amount before GST.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Stores selected GST master ID from Tax.TaxCode.
    /// </summary>
    public int? TaxCodeId { get; init; }

    /// <summary>
    /// Stores GST display name copied from Tax.TaxCode.
    /// </summary>
    public string? TaxCodeName { get; init; }

    /// <summary>
    /// Stores CGST amount calculated for this line.
    /// </summary>
    public decimal CgstAmount { get; init; }

    /// <summary>
    /// Stores SGST amount calculated for this line.
    /// </summary>
    public decimal SgstAmount { get; init; }

    /// <summary>
    /// Stores IGST amount calculated for this line.
    /// </summary>
    public decimal IgstAmount { get; init; }

    /// <summary>
    /// Stores CESS amount calculated for this line.
    /// This can be zero for normal goods/services lines.
    /// </summary>
    public decimal CessAmount { get; init; }

    /// <summary>
    /// Stores total GST amount for this line.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    /// <summary>
    /// Stores net amount for this line including GST.
    /// </summary>
    public decimal NetAmount { get; init; }

    /// <summary>
    /// Indicates whether this line is active in the saved DEBIT NOTE.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Stores concurrency token for line-level safe updates.
    /// </summary>
    public byte[] RowVersion { get; init; }
}

/// <summary>
/// Represents one DEBIT NOTE line submitted from the UI.
/// </summary>
public sealed record CreateSalesDebitNoteLineRequest
{
    /// <summary>
    /// Stores display order/visible line number.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Stores selected product/item ID from Inventory.Product.
    /// </summary>
    public int ProductId { get; init; }

    /// <summary>
    /// Stores line description/remarks entered in DEBIT NOTE UI.
    /// </summary>
    public string? Description { get; init; }

    /// <summary>
    /// Stores selected HSN/SAC ID from Tax.HsnSac.
    /// </summary>
    public int? HsnSacId { get; init; }

    /// <summary>
    /// Stores selected unit of measurement ID from Tax.Uom.
    /// </summary>
    public int? UomId { get; init; }

    /// <summary>
    /// Stores the line quantity.
    /// </summary>
    public decimal Quantity { get; init; }

    /// <summary>
    /// Stores sales rate per quantity before GST.
    /// </summary>
    public decimal Rate { get; init; }

    /// <summary>
    /// Stores taxable amount before GST.
    /// </summary>
    public decimal TaxableAmount { get; init; }

    /// <summary>
    /// Stores selected GST master ID from Tax.TaxCode.
    /// </summary>
    public int? TaxCodeId { get; init; }

    /// <summary>
    /// Stores CGST amount for this line.
    /// </summary>
    public decimal CgstAmount { get; init; }

    /// <summary>
    /// Stores SGST amount for this line.
    /// </summary>
    public decimal SgstAmount { get; init; }

    /// <summary>
    /// Stores IGST amount for this line.
    /// </summary>
    public decimal IgstAmount { get; init; }

    /// <summary>
    /// Stores CESS amount for this line.
    /// </summary>
    public decimal CessAmount { get; init; }

    /// <summary>
    /// Stores total GST amount for this line.
    /// </summary>
    public decimal TotalTaxAmount { get; init; }

    /// <summary>
    /// Stores net amount for this line including GST.
    /// </summary>
    public decimal NetAmount { get; init; }

    /// <summary>
    /// Indicates whether this DEBIT NOTE line should be active.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
