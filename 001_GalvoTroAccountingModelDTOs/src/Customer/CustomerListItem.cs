/*
 * Holds one customer row for list views as an immutable record, so each row is set once when built
 * and compared by value.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

/// <summary>
/// <b>Read DTO — list row.</b>
/// </summary>
public sealed record CustomerListItem
{
    /// <summary>PK — <c>[Accounting].[Customers].Id</c>.</summary>
    public int Id { get; init; }
    /// <summary>
    /// These four strings are non-nullable, but `null!` only silences the compiler, so each stays
    /// null unless the code building the row sets it.
    /// </summary>
    public string  CustomerCode { get; init; } = null!;
    public string  LegalName    { get; init; } = null!;
    public string? TradeName    { get; init; }
    public string  CustomerType { get; init; } = null!;
    public string? Gstin        { get; init; }
    public string? Phone        { get; init; }
    public string? Email        { get; init; }
    public string  Status       { get; init; } = null!;
    public bool    IsActive     { get; init; }
}
