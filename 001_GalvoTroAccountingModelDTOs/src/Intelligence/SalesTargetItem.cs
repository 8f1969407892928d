/*
 * Holds one salesperson's sales target for a single year and month, with an optional gross profit
 * target and remarks, as an immutable record.
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>Sales Target detail row.</summary>
public sealed record SalesTargetItem {
    public int Id { get; init; }
    public long UserAccountId { get; init; }
    public string SalesPersonName { get; init; } = null!;
    public int Year { get; init; }
    public int Month { get; init; }
    public decimal SalesTargetAmount { get; init; }
    public decimal? GrossProfitTarget { get; init; }
    public string? Remarks { get; init; }
}
