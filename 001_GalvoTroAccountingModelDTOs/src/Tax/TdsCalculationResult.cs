namespace GalvoTro.Accounting.Model.DTOs.Tax;

/// <summary>
/// Result of a TDS calculation — the section's rate, the computed tax, and the PAN-status
/// flags the warnings adapter works off. Returned by both the read-only calculate-preview and
/// the TdsService calculate path that snapshots it onto a voucher.
/// </summary>
public sealed record TdsCalculationResult
{
    public decimal Rate { get; init; }
    public decimal TdsAmount { get; init; }
    /// <summary>The PAN that drove this (voucher's own, or the party master's).</summary>
    public string? Pan { get; init; }
    /// <summary>Bill-to party name — carried through for the snapshot on VoucherTds.</summary>
    public string? PartyName { get; init; }
    /// <summary>
    /// Read together with Pan: nothing in this record forces Pan to be null when this flag is set.
    /// </summary>
    public bool PanMissing { get; init; }
    /// <summary>True when cumulative + this transaction crossed the aggregate threshold.</summary>
    public bool ThresholdCrossed { get; init; }
    /// <summary>Prior cumulative for the party in this financial year (excluding this voucher).</summary>
    public decimal CumulativeBefore { get; init; }
    /// <summary>Informational note (e.g. pending e-invoice upgrade) — empty if none.</summary>
    public string Note { get; init; } = string.Empty;
}
