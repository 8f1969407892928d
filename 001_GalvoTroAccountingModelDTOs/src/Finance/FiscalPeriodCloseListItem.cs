using System;

namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// Summary line for a list of close records — display fields only,
/// no navigation objects. <see cref="AccountingPeriodName"/> may be
/// <c>null</c> when the close is not tied to a single period.
/// </summary>
public sealed record FiscalPeriodCloseListItem
{
    public int Id { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings; an item deserialized without this
    /// field still holds null.
    /// </summary>
    public string FinancialYearName { get; init; } = null!;
    public string? AccountingPeriodName { get; init; }
    public string CloseType { get; init; } = null!;
    public DateTime ClosedOn { get; init; }
    public string ClosedBy { get; init; } = null!;
    public bool IsActive { get; init; }
}
