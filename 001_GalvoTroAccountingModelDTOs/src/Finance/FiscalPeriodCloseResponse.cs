using System;

namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// The close record for an accounting period — who closed it, when, and
/// whether it has since been reopened.
/// </summary>
public sealed record FiscalPeriodCloseResponse
{
    /// <summary>Surrogate key for the close record.</summary>
    public int Id { get; init; }

    /// <summary>The financial year the closed period belongs to.</summary>
    public int FinancialYearId { get; init; }

    /// <summary>Resolved name of the financial year, for display.</summary>
    public string FinancialYearName { get; init; } = null!;

    /// <summary>
    /// The period that was closed, or <c>null</c> when the close is not tied
    /// to a single period.
    /// </summary>
    public int? AccountingPeriodId { get; init; }

    /// <summary>
    /// Resolved name of the closed period, or <c>null</c> when
    /// <see cref="AccountingPeriodId"/> is <c>null</c>.
    /// </summary>
    public string? AccountingPeriodName { get; init; }

    /// <summary>The kind of close.</summary>
    public string CloseType { get; init; } = null!;

    /// <summary>When the close was performed.</summary>
    public DateTime ClosedOn { get; init; }

    /// <summary>Who performed the close.</summary>
    public string ClosedBy { get; init; } = null!;

    /// <summary>
    /// When the close was reopened — <c>null</c> while never reopened.
    /// </summary>
    public DateTime? ReopenedOn { get; init; }

    /// <summary>Who reopened it — <c>null</c> while never reopened.</summary>
    public string? ReopenedBy { get; init; }

    /// <summary>Optional free-form remarks captured at close/reopen.</summary>
    public string? Remarks { get; init; }

    /// <summary>Active flag.</summary>
    public bool IsActive { get; init; }

    /// <summary>Optimistic-concurrency RowVersion.</summary>
    public byte[] RowVersion { get; init; } = null!;
}
