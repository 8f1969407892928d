/*
 * Groups five PosLookupItem lists (warehouses, cash, bank and UPI accounts, branches) into one
 * init-only record.
 */
namespace GalvoTro.Accounting.Model.DTOs.Pos;

public sealed record PosCounterLookups
{
    /// <summary>
    /// Each list defaults to an empty array, so unset lists are empty, not null.
    /// </summary>
    public IReadOnlyList<PosLookupItem> Warehouses { get; init; } = Array.Empty<PosLookupItem>();
    public IReadOnlyList<PosLookupItem> CashAccounts { get; init; } = Array.Empty<PosLookupItem>();
    public IReadOnlyList<PosLookupItem> BankAccounts { get; init; } = Array.Empty<PosLookupItem>();
    public IReadOnlyList<PosLookupItem> Branches { get; init; } = Array.Empty<PosLookupItem>();
    public IReadOnlyList<PosLookupItem> UpiAccounts { get; init; } = Array.Empty<PosLookupItem>();
}
