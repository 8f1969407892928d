/*
 * Immutable summary row for listing document number series.
 */
namespace GalvoTro.Accounting.Model.DTOs.DocumentStock;

public sealed record DocumentNumberSeriesListItem
{
    public int Id { get; init; }
    /// <summary>
    /// Branch and financial year appear as nullable names rather than ids.
    /// </summary>
    public string? BranchName { get; init; }
    public string? FinancialYearName { get; init; }
    public string DocumentType { get; init; }
    public string Prefix { get; init; }
    public int CurrentNumber { get; init; }
    public bool IsActive { get; init; }
}
