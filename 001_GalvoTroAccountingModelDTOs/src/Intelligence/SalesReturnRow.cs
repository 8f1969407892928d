/*
 * Carries one item's sold and returned quantities and values as a record whose init-only
 * properties are set once at construction.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Return behaviour of sold quantity, per item.</summary>
public sealed record SalesReturnRow
{
    public int? Id { get; init; }
    public string Name { get; init; } = null!;
    public decimal SoldQty { get; init; }
    public decimal ReturnedQty { get; init; }
    public decimal QtyReturnPct { get; init; }
    public decimal SalesValue { get; init; }
    public decimal ReturnValue { get; init; }
    public decimal ValueReturnPct { get; init; }
    public int CreditNotes { get; init; }
    /// <summary>
    /// Being nullable, LastReturn lets a row carry no return date at all.
    /// </summary>
    public DateOnly? LastReturn { get; init; }
}
