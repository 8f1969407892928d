/*
 * Immutable report DTOs: a profit and loss summary over an optional date range, a balance sheet at
 * one date with its line items, and a filter for paging a customer or supplier statement. Every
 * property is init-only, so values are fixed at construction and changed copies come from a with
 * expression. Nothing here computes totals; whatever builds a response supplies them alongside its
 * lines.
 */
namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>
/// Profit &amp; Loss summary for a date range.
/// </summary>
public sealed record ProfitAndLossResponse
{
    public DateOnly? FromDate { get; init; }
    public DateOnly? ToDate { get; init; }

    public decimal OpeningStock { get; init; }
    public decimal ClosingStock { get; init; }

    public decimal TotalIncome { get; init; }
    public decimal TotalExpense { get; init; }

    /// <summary>
    /// Stored as supplied; nothing here derives it from TotalIncome and TotalExpense.
    /// </summary>
    public decimal NetProfitOrLoss { get; init; }

    /// <summary>
    /// An empty array default means an unset list enumerates as zero lines rather than null.
    /// </summary>
    public IReadOnlyList<ProfitAndLossLineItem> IncomeLines { get; init; } = Array.Empty<ProfitAndLossLineItem>();
    public IReadOnlyList<ProfitAndLossLineItem> ExpenseLines { get; init; } = Array.Empty<ProfitAndLossLineItem>();
}

public sealed record BalanceSheetLineItem
{
    public int LedgerAccountId { get; init; }
    public string AccountCode { get; init; }
    public string AccountName { get; init; }
    public string GroupName { get; init; }
    public decimal Amount { get; init; }
}

/// <summary>
/// Balance Sheet as-of a date.
/// </summary>
public sealed record BalanceSheetResponse
{
    public DateOnly AsOfDate { get; init; }

    public decimal TotalAssets { get; init; }
    public decimal TotalLiabilities { get; init; }
    public decimal TotalEquity { get; init; }

    public decimal CurrentPeriodProfitOrLoss { get; init; }

    public IReadOnlyList<BalanceSheetLineItem> AssetLines { get; init; } = Array.Empty<BalanceSheetLineItem>();
    public IReadOnlyList<BalanceSheetLineItem> LiabilityLines { get; init; } = Array.Empty<BalanceSheetLineItem>();
    public IReadOnlyList<BalanceSheetLineItem> EquityLines { get; init; } = Array.Empty<BalanceSheetLineItem>();
}

// ------------------------------------------------------------------
// Party statement (Customer or Supplier)
// ------------------------------------------------------------------

public sealed record PartyStatementFilter
{
    public string? PartyType { get; init; }

    public int? PartyId { get; init; }

    public DateOnly? FromDate { get; init; }
    public DateOnly? ToDate { get; init; }

    /// <summary>
    /// If the caller omits paging, the first page of 100 entries is requested.
    /// </summary>
    public int Page { get; init; } = 1;
    public int PageSize { get; init; } = 100;
}
