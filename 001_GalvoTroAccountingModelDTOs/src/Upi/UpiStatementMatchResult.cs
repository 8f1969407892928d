namespace GalvoTro.Accounting.Model.DTOs.Upi;
/// <summary>What a statement run checked and matched.</summary>
public sealed record UpiStatementMatchResult
{
    public int Checked { get; init; }
    public int Matched { get; init; }
    /// <summary>
    /// Defaults to an empty list, never null, when a run produces no notes.
    /// </summary>
    public IReadOnlyList<string> Notes { get; init; } = [];
}
