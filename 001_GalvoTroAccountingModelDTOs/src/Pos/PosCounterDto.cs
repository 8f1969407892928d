namespace GalvoTro.Accounting.Model.DTOs.Pos;

/// <summary>POS counter (till) summary with whether a session is currently open.</summary>
public sealed record PosCounterDto
{
    public int Id { get; init; }
    public string CounterCode { get; init; } = "";
    public string CounterName { get; init; } = "";
    /// <summary>
    /// Null means the counter has no warehouse set.
    /// </summary>
    public int? WarehouseId { get; init; }
    public bool PricesIncludeTax { get; init; }
    public bool HasOpenSession { get; init; }
    // ---- Feature-gate flags surfaced to POS clients ---------------
    public bool AllowNegativeStock { get; init; }
    public bool AllowRateChange { get; init; }
    public bool AllowQuickAdd { get; init; }
    /// <summary>Print-format hint for clients (same token as Sales Invoice BillType).</summary>
    public string BillType { get; init; } = "TaxInvoice";
}

/// <summary>Request body for opening a till session.</summary>
public sealed record OpenPosSessionRequest
{
    /// <summary>
    /// Nullable, so a body that omits the counter arrives as null rather than 0.
    /// </summary>
    public int? CounterId { get; init; }
    /// <summary>
    /// An omitted amount deserializes as 0, indistinguishable from an explicit zero.
    /// </summary>
    public decimal OpeningCash { get; init; }
}

/// <summary>Request body for closing a till session.</summary>
public sealed record ClosePosSessionRequest
{
    public decimal CountedCash { get; init; }
    public string? Notes { get; init; }
}
