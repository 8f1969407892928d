/*
 * Records for moving entries in and out of the model layer. TdsEntryItem is the read shape, with
 * section, party, invoice links, amounts, challan and certificate details, due date and days
 * overdue. SaveTdsEntryRequest is the write shape and carries only a subset of those fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record TdsEntryItem
{
    public int Id { get; init; }
    public DateOnly EntryDate { get; init; }
    public int SectionId { get; init; }
    /// <summary>
    /// The null! initializer only silences the nullable warning, so these strings stay null until
    /// an initializer sets them.
    /// </summary>
    public string SectionCode { get; init; } = null!;
    public bool IsTcs { get; init; }
    public string PartyType { get; init; } = null!;
    public int? VendorId { get; init; }
    public int? CustomerId { get; init; }
    public string PartyName { get; init; } = null!;
    public string? Pan { get; init; }
    public int? PurchaseInvoiceId { get; init; }
    public int? SalesInvoiceId { get; init; }
    public string? ReferenceNo { get; init; }
    public decimal BaseAmount { get; init; }
    public decimal Rate { get; init; }
    public decimal TdsAmount { get; init; }
    public string Status { get; init; } = null!;
    public string? ChallanNo { get; init; }
    public DateOnly? ChallanDate { get; init; }
    public string? BsrCode { get; init; }
    public decimal? DepositedAmount { get; init; }
    public string? CertificateNo { get; init; }
    public DateOnly? CertificateDate { get; init; }
    public string? Remarks { get; init; }
    public DateOnly DueDate { get; init; }
    public int DaysOverdue { get; init; }
    /// <summary>
    /// Record equality compares this array by reference, not by content, so two items with
    /// identical version bytes are still unequal.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}

/// <summary>
/// Id, Status, and the challan and certificate fields are absent here, so this request cannot set
/// them.
/// </summary>
public sealed record SaveTdsEntryRequest
{
    public DateOnly EntryDate { get; init; }
    public int SectionId { get; init; }
    /// <summary>
    /// A request that omits PartyType gets "Vendor".
    /// </summary>
    public string PartyType { get; init; } = "Vendor";
    public int? VendorId { get; init; }
    public int? CustomerId { get; init; }
    public string PartyName { get; init; } = null!;
    public string? Pan { get; init; }
    public int? PurchaseInvoiceId { get; init; }
    public int? SalesInvoiceId { get; init; }
    public string? ReferenceNo { get; init; }
    public decimal BaseAmount { get; init; }
    public decimal Rate { get; init; }
    public decimal TdsAmount { get; init; }
    public string? Remarks { get; init; }
    /// <summary>
    /// Unlike on TdsEntryItem, RowVersion is nullable here, so a request may carry none.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}
