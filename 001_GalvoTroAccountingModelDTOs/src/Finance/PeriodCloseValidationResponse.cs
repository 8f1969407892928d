using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Finance;

/// <summary>
/// Preview of the validation run ahead of a period close — one item per
/// check, each carrying its own severity and pass/fail.
/// </summary>
public sealed record PeriodCloseValidationResponse
{
    /// <summary>The period the checks were run against.</summary>
    public int AccountingPeriodId { get; init; }

    /// <summary>Resolved name of the period.</summary>
    public string PeriodName { get; init; } = null!;

    /// <summary>First day of the period.</summary>
    public DateOnly StartDate { get; init; }

    /// <summary>Last day of the period.</summary>
    public DateOnly EndDate { get; init; }

    /// <summary>Whether the period may be closed.</summary>
    public bool IsReadyToClose { get; init; }

    /// <summary>One item per check.</summary>
    public IReadOnlyList<PeriodCloseCheckItem> Checks { get; init; }
        = Array.Empty<PeriodCloseCheckItem>();
}
