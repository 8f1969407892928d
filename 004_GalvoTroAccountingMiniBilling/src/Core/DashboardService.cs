using System;
using System.Collections.Generic;
namespace GalvoTro.Accounting.MiniBilling.Core;

/// <summary>One day's bar in the last-7-days sales chart.</summary>
public sealed record DaySale(DateOnly Date, decimal Sale, int Bills);

/// <summary>A row in the top-selling products panel.</summary>
public sealed record TopItem(int ProductId, string Name, decimal Quantity, decimal Value);

/// <summary>A row in the low-stock / reorder panel.</summary>
public sealed record ReorderHint(int ProductId, string Name, decimal Stock, decimal PerDay, int DaysLeft);

/// <summary>A copilot-style suggestion card.</summary>
public sealed record Suggestion(string Icon, string Tone, string Title, string Detail, string Link, string Action);

/// <summary>
/// Everything the dashboard needs in one round-trip: today/month numbers, the outstanding
/// balances, a 7-day trend, top items, reorder hints, and the copilot's suggestions.
/// </summary>
public sealed record Dashboard(
    decimal TodaySale, int TodayBills, decimal YesterdaySale,
    decimal MonthSale, decimal MonthPurchase,
    decimal ToReceive, decimal ToPay,
    IReadOnlyList<DaySale> Days, IReadOnlyList<TopItem> Top,
    IReadOnlyList<ReorderHint> Reorder, IReadOnlyList<Suggestion> Suggestions);
