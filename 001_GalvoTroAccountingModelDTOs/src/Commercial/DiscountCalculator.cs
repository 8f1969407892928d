using System.Text.Json;

namespace GalvoTro.Accounting.Model.DTOs.Commercial;

/// <summary>
/// One leg of a (possibly compound) line discount, serialized as a JSON array for the line's discount breakdown.
/// A component is Percentage of the remaining price, or Amount, a fixed value-off capped at the remaining price.
/// Source records where the leg came from; it defaults to Manual.
/// </summary>
public sealed class DiscountComponent
{
    public string Source { get; set; } = "Manual";

    /// <summary>The rate value, or the money amount when Type is Amount (a flat value-off).</summary>
    public decimal Value { get; set; }

    public string Type { get; set; } = "Percentage";

    /// <summary>
    /// The money amount actually deducted by this leg (post-trim).
    /// </summary>
    public decimal Amount { get; set; }

    /// <summary>
    /// The policy this leg came from.
    /// </summary>
    public int? PolicyId { get; set; }

    /// <summary>
    /// The policy's name, snapshotted for the breakdown display.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// True when the cap cut this leg back to the remaining headroom.
    /// </summary>
    public bool Trimmed { get; set; }

    /// <summary>
    /// Matched case-insensitively; any other Type, including a misspelling, is treated as a fixed
    /// amount.
    /// </summary>
    public bool IsPercentage => string.Equals(Type, "Percentage", StringComparison.OrdinalIgnoreCase);
}

/// <summary>
/// Line-discount math: the compound stack walk and the breakdown audit JSON.
/// </summary>
public static class DiscountCalculator
{
    /// <summary>
    /// Folds a stack of compound components against the line's pre-discount gross, in the order given, and returns the total discount plus the effective percentage.
    /// Each component acts on the remaining price; the running total is capped at the gross and, when given, at maxPct percent of the gross.
    /// A component that would overshoot its remaining headroom is trimmed to it (Trimmed, set per component) rather than dropped, so the legs up to the cap still apply
    /// and the cap holds. The effective percentage is always Discount / Gross. A zero gross returns zero.
    /// </summary>
    public static (decimal Discount, decimal EffectivePct) Apply(decimal gross, IEnumerable<DiscountComponent> components, decimal? maxPct)
    {
        gross = Math.Max(0m, gross);
        // The ceiling is rounded to cents: gross 199.99 at maxPct 15 gives 30.00. Without maxPct
        // the gross itself is the cap.
        var ceiling = maxPct.HasValue ? Math.Round(gross * maxPct.Value / 100m, 2) : gross;
        var remaining = gross;
        decimal total = 0m;

        // A null list applies no discount.
        foreach (var leg in components ?? [])
        {
            // A fixed value-off is deducted as-is up to the remaining price; a percentage acts on the remaining price.
            var raw = leg.IsPercentage
                ? remaining * Math.Clamp(leg.Value, 0m, 100m) / 100m
                : Math.Min(Math.Max(leg.Value, 0m), remaining);
            // Each leg is rounded to cents before capping, so the stored Amounts sum exactly to
            // the returned total.
            raw = Math.Round(raw, 2);
            var headroom = Math.Max(0m, ceiling - total);
            var amount = Math.Min(raw, headroom);
            // Only the cap sets Trimmed; a fixed amount cut back to the remaining price is not
            // flagged.
            leg.Trimmed = amount < raw;
            // This writes into the caller's component objects; a lazily re-created sequence would
            // lose these writes.
            leg.Amount = amount;
            total += amount;
            // Later percentages compound on what is left: 10% then 10% of 100 gives 10 + 9 = 19.
            remaining -= amount;
        }

        var effective = gross > 0m ? Math.Round(total / gross * 100m, 4) : 0m;
        return (total, effective);
    }

    /// <summary>
    /// The persisted Source for a split line: the distinct component sources joined by '+' (Manual+IndividualDiscount, GroupDiscount+GroupVolumeTier). Null when there are no components.
    /// </summary>
    public static string? SummariseSources(IEnumerable<DiscountComponent> components)
    {
        // Distinct keeps first-seen order and compares sources case-sensitively.
        var distinct = components.Select(c => c.Source).Distinct().ToList();
        return distinct.Count == 0 ? null : string.Join('+', distinct);
    }

    /// <summary>
    /// The breakdown audit JSON: the component array as run, null when there is nothing to record (no discount).
    /// </summary>
    public static string? Serialize(IReadOnlyCollection<DiscountComponent> components) =>
        components.Count == 0 ? null : JsonSerializer.Serialize(components);

    /// <summary>
    /// Reads the breakdown array back; malformed or absent breakdowns read as empty rather than throwing.
    /// </summary>
    public static List<DiscountComponent> Deserialize(string? json)
    {
        if (string.IsNullOrWhiteSpace(json)) return [];
        // A JSON null reads as empty; only JsonException is swallowed.
        try { return JsonSerializer.Deserialize<List<DiscountComponent>>(json) ?? []; }
        catch (JsonException) { return []; }
    }
}
