namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// An unreconciled item shown in the Bank Reconciliation Statement (BRS).
/// </summary>
public sealed record BrsReconcilingItem
{
    public DateOnly Date { get; init; }
    /// <summary>
    /// Has no initializer, so it stays null when not set.
    /// </summary>
    public string Description { get; init; }
    public string? ReferenceNo { get; init; }
    public decimal Amount { get; init; }
}
