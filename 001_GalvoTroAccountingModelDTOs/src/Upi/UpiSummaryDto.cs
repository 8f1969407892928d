/*
 * Holds the six values behind the tiles above the collection board, each set once at construction
 * through an init-only property.
 */
namespace GalvoTro.Accounting.Model.DTOs.Upi;
/// <summary>The tiles above the collection board.</summary>
public sealed record UpiSummaryDto
{
    public int AwaitingCount { get; init; }
    public int ToVerifyCount { get; init; }
    public decimal ToVerifyAmount { get; init; }
    public int ToVerifyWithoutProofCount { get; init; }
    public int UnmatchedCount { get; init; }
    public decimal VerifiedTodayAmount { get; init; }
}
