/*
 * Holds one accounting period as an immutable, init-only record for list views.
 */
namespace GalvoTro.Accounting.Model.DTOs.Finance;

public sealed record AccountingPeriodListItem
{
    public int Id { get; init; }

    /// <summary>
    /// null! only quiets nullable warnings; the name stays null when an object initializer leaves
    /// it out.
    /// </summary>
    public string FinancialYearName { get; init; } = null!;

    public int PeriodNo { get; init; }

    public string PeriodName { get; init; } = null!;

    public DateOnly StartDate { get; init; }

    public DateOnly EndDate { get; init; }

    public bool IsClosed { get; init; }

    public bool IsLocked { get; init; }

    public bool IsActive { get; init; }
}
