using GalvoTro.Accounting.Model.DTOs.Pos;

namespace GalvoTro.Accounting.Model.Pos;

/// <summary>One line of the bill being built: a product, or one of its packs or variants.</summary>
public sealed class PosCartLine
{
    public Guid Id { get; } = Guid.NewGuid();
    public required PosProductDto Product { get; init; }
    public PosSaleOption? Option { get; init; }
    public decimal Qty { get; set; }
    public decimal DiscPct { get; set; }
    public decimal DiscAmt { get; set; }
    public decimal? RateOverride { get; set; }

    public string Name => Option is null ? Product.Name : Product.Name + " " + Option.Name;
    public string Code => Option?.Barcode ?? Product.Code;

    /// <summary>A pack sells at its own rate; without one it is the product's rate times the pack's factor.</summary>
    public decimal ListRate => Option?.Rate ?? (Product.Rate ?? 0m) * (Option?.Factor ?? 1m);
    public decimal Rate => RateOverride ?? ListRate;

    /// <summary>Stock units the line takes: a pack of 6 sold twice takes 12.</summary>
    public decimal StockUnits => Qty * (Option?.Factor ?? 1m);

    public decimal Gross => Math.Round(Rate * Qty, 2, MidpointRounding.AwayFromZero);

    /// <summary>A discount amount wins over a percent, as the request sends it.</summary>
    public decimal Discount => Math.Min(Gross, DiscAmt > 0 ? DiscAmt : Math.Round(Gross * DiscPct / 100, 2, MidpointRounding.AwayFromZero));
    public decimal Net => Gross - Discount;
}

/// <summary>Running totals of the cart.</summary>
public sealed record PosEstimate(decimal SubTotal, decimal Discount, decimal Taxable, decimal Tax,
                                 decimal RoundOff, decimal Grand, int Items, decimal Qty);
