/*
 * Immutable records carry the requests and results for disposing of a fixed asset and for running
 * depreciation over a period. A run's response lists each asset's opening and closing net book
 * value and its depreciation amount, along with a total and a voucher id and number that may be
 * absent.
 */
using System;
using System.Collections.Generic;

namespace GalvoTro.Accounting.Model.DTOs.Asset;

public sealed record DisposeFixedAssetRequest
{
    public DateOnly DisposalDate { get; init; }
    public decimal DisposalValue { get; init; }
    public int? CashBankAccountId { get; init; }
}
public sealed record RunDepreciationRequest
{
    public DateOnly PeriodStart { get; init; }
    public DateOnly PeriodEnd { get; init; }
}

public sealed record DepreciationRunResultItem
{
    public int FixedAssetId { get; init; }
    /// <summary>
    /// The null! initializer only silences nullable warnings, so AssetCode and AssetName stay null
    /// unless an initializer sets them.
    /// </summary>
    public string AssetCode { get; init; } = null!;
    public string AssetName { get; init; } = null!;
    public decimal OpeningNbv { get; init; }
    public decimal DepreciationAmount { get; init; }
    public decimal ClosingNbv { get; init; }
}

public sealed record DepreciationRunResponse
{
    public int? VoucherId { get; init; }
    public string? VoucherNo { get; init; }
    public decimal TotalDepreciation { get; init; }
    /// <summary>
    /// Items starts as an empty list, so a response built without items still holds a non-null,
    /// empty collection.
    /// </summary>
    public List<DepreciationRunResultItem> Items { get; init; } = new();
}

public sealed record FixedAssetDepreciationEntryResponse
{
    public int? VoucherId { get; init; }
    public int Id { get; init; }
    public DateOnly PeriodStart { get; init; }
    public DateOnly PeriodEnd { get; init; }
    public decimal OpeningNbv { get; init; }
    public decimal DepreciationAmount { get; init; }
    public decimal ClosingNbv { get; init; }
    public string? VoucherNo { get; init; }
    public DateTime RunOn { get; init; }
}
