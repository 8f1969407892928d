/*
 * Defines immutable report payload records: a ledger statement with paging fields, a trial balance
 * with per-account rows and column totals, and profit-and-loss line items; they only carry values
 * set through init accessors and compute no balances or totals themselves.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Reports;

/// <summary>Ledger statement for a single account.</summary>
public sealed record LedgerStatementResponse
{
    public int LedgerAccountId { get; init; }

    /// <summary>
    /// Text fields here default to empty strings, so an unset code or name reads as empty rather
    /// than null.
    /// </summary>
    public string AccountCode { get; init; } = string.Empty;

    public string AccountName { get; init; } = string.Empty;

    public string AccountGroupName { get; init; } = string.Empty;

    public decimal OpeningBalance { get; init; }

    public decimal PeriodDr { get; init; }

    public decimal PeriodCr { get; init; }

    public decimal ClosingBalance { get; init; }

    public int CurrentPage { get; init; }

    public int TotalPages { get; init; }

    public int TotalCount { get; init; }

    /// <summary>
    /// Defaults to an empty list; record equality compares this list by reference, not by its
    /// items.
    /// </summary>
    public IReadOnlyList<LedgerStatementReportItem> Entries { get; init; } = [];
}

public sealed record TrialBalanceReportItem
{
    public int LedgerAccountId { get; init; }

    /// <summary>
    /// Unlike the statement record, these strings have no initializer and stay null unless set.
    /// </summary>
    public string AccountCode { get; init; }

    public string AccountName { get; init; }

    public string AccountType { get; init; }

    public string GroupName { get; init; }

    public decimal OpeningDr { get; init; }

    public decimal OpeningCr { get; init; }

    public decimal PeriodDr { get; init; }

    public decimal PeriodCr { get; init; }

    public decimal ClosingDr { get; init; }

    public decimal ClosingCr { get; init; }
}

/// <summary>Trial balance report payload.</summary>
public sealed record TrialBalanceResponse
{
    /// <summary>
    /// Both bounds are nullable, so an unset date stays null rather than becoming a default date.
    /// </summary>
    public DateOnly? FromDate { get; init; }

    public DateOnly? ToDate { get; init; }

    public decimal TotalOpeningDr { get; init; }

    public decimal TotalOpeningCr { get; init; }

    public decimal TotalPeriodDr { get; init; }

    public decimal TotalPeriodCr { get; init; }

    public decimal TotalClosingDr { get; init; }

    public decimal TotalClosingCr { get; init; }

    public IReadOnlyList<TrialBalanceReportItem> Accounts { get; init; } = [];
}

public sealed record ProfitAndLossLineItem
{
    public int LedgerAccountId { get; init; }

    public string AccountCode { get; init; }

    public string AccountName { get; init; }

    public string GroupName { get; init; }

    /// <summary>
    /// One amount per account, with no separate debit and credit columns as in the trial balance
    /// rows.
    /// </summary>
    public decimal Amount { get; init; }
}
