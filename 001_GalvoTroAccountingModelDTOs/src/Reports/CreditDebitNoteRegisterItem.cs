/*
 * Holds one row of a credit or debit note register report as a sealed record whose init-only
 * properties are set once at creation.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

public sealed record CreditDebitNoteRegisterItem {
    public int Id { get; init; }
    public string? NoteNo { get; init; }
    public DateOnly NoteDate { get; init; }
    public string? NoteType { get; init; }
    public string? OriginalInvoiceNo { get; init; }
    /// <summary>
    /// Nullable, unlike NoteDate, so a row can have no original invoice date.
    /// </summary>
    public DateOnly? OriginalInvoiceDate { get; init; }
    public string? CustomerName { get; init; }
    public string? CustomerGstin { get; init; }
    public decimal TaxableValue { get; init; }
    public decimal TotalTaxAmount { get; init; }
    public decimal NoteValue { get; init; }
}
