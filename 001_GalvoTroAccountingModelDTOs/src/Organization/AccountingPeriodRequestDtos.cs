namespace GalvoTro.Accounting.Model.DTOs.Organization;

/// <summary>Request to create a financial period with unique period number.</summary>
public sealed record CreateAccountingPeriodRequest
{
    public required int FinancialYearId { get; init; }

    public required int PeriodNo { get; init; }

    public required string PeriodName { get; init; }

    public required DateOnly StartDate { get; init; }

    public required DateOnly EndDate { get; init; }
}

/// <summary>Request to update a financial period including lock or close state.</summary>
public sealed record UpdateAccountingPeriodRequest
{
    public required string PeriodName { get; init; }

    /// <summary>
    /// Omitted flags arrive as false.
    /// </summary>
    public bool IsClosed { get; init; }
    public bool IsLocked { get; init; }

    /// <summary>
    /// Concurrency token read with the period. It is required, so every update must carry the
    /// version the caller last saw.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
