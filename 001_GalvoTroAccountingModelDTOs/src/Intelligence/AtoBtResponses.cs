/*
 * Declares sealed, immutable row records for reports; every property is init-only, so values are
 * fixed in an object initializer, and records compare by value, so rows with equal fields are
 * equal.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>
/// Report rows: Cash flow, HSN summary, Group summary and the entry register.
/// One file for the small row shapes.
/// </summary>
public sealed record CashFlowRow
{
    public string Section { get; init; }
    public string Category { get; init; }
    public decimal Inflow { get; init; }
    public decimal Outflow { get; init; }
    /// <summary>
    /// Nothing here ties Net to Inflow and Outflow; the code that fills the row sets all three on
    /// its own.
    /// </summary>
    public decimal Net { get; init; }
    public int Vouchers { get; init; }
}

public sealed record HsnSummaryRow
{
    public string Hsn { get; init; }
    public string Description { get; init; }
    public decimal Quantity { get; init; }
    public decimal Taxable { get; init; }
    public decimal Cgst { get; init; }
    public decimal Sgst { get; init; }
    public decimal Igst { get; init; }
    public decimal Cess { get; init; }
    public decimal TotalTax { get; init; }
    public decimal Total { get; init; }
    public int Documents { get; init; }
    /// <summary>
    /// Nullable, so a row can carry no rate at all, which differs from a zero rate.
    /// </summary>
    public decimal? DefaultRate { get; init; }
}

public sealed record GroupSummaryRow
{
    public int GroupId { get; init; }
    public string Group { get; init; }
    public string Nature { get; init; }
    public string Parent { get; init; }
    public int Ledgers { get; init; }
    public decimal Opening { get; init; }
    public decimal Debit { get; init; }
    public decimal Credit { get; init; }
    public decimal Closing { get; init; }
    /// <summary>
    /// A free string with no check against any set of allowed values.
    /// </summary>
    public string ClosingSide { get; init; }
}

/// <summary>The entry register row.</summary>
public sealed record EntryRegisterRow
{
    public int Id { get; init; }
    public DateOnly Date { get; init; }
    public string Kind { get; init; }
    public string? Head { get; init; }
    public decimal Amount { get; init; }
    public string? Mode { get; init; }
    public string? Account { get; init; }
    public string? Reference { get; init; }
    /// <summary>
    /// DueDate and the nullable strings may be null, while Id, Date and Amount are value types that
    /// default to 0 and DateOnly.MinValue when left unset.
    /// </summary>
    public DateOnly? DueDate { get; init; }
    public string? Status { get; init; }
}
