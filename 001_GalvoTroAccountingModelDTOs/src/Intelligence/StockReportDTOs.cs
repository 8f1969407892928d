namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

// Stock valuation, stock ageing and stock movement reports.

/// <summary>One product's on-hand position and value. DTO for the Stock Valuation report.</summary>
public sealed record StockValuationRow
{
    /// <summary>
    /// Nullable, unlike ProductId in the other rows; code matching rows by id must handle null.
    /// </summary>
    public int? Id { get; init; }
    /// <summary>
    /// null! only silences the nullable warning; nothing checks it at runtime, so every initializer
    /// must set Name.
    /// </summary>
    public string Name { get; init; } = null!;
    public string? Category { get; init; }
    public decimal Quantity { get; init; }
    public decimal AvgCost { get; init; }
    public decimal Value { get; init; }
    public decimal SharePct { get; init; }
    public decimal? SellingPrice { get; init; }
    public decimal PotentialValue { get; init; }
    public decimal? MarginPct { get; init; }
    public string? Class { get; init; }
}

/// <summary>One product's value bucketed by how long it has sat. DTO for the Stock Ageing report.</summary>
public sealed record StockAgeingRow
{
    public int ProductId { get; init; }
    public string Product { get; init; } = null!;
    public string? Category { get; init; }
    public decimal Quantity { get; init; }
    public decimal Value { get; init; }
    public decimal Value0to30 { get; init; }
    public decimal Value31to60 { get; init; }
    public decimal Value61to90 { get; init; }
    public decimal Value91to180 { get; init; }
    public decimal ValueOver180 { get; init; }
    public int OldestDays { get; init; }
    public decimal AvgAgeDays { get; init; }
    public decimal AgedPct { get; init; }
    public string? Flag { get; init; }
}

/// <summary>One product's movement and cover. DTO for the Stock Movement report.</summary>
public sealed record StockMovementRow
{
    public int ProductId { get; init; }
    public string Product { get; init; } = null!;
    public string? Category { get; init; }
    public decimal OnHand { get; init; }
    public decimal StockValue { get; init; }
    public decimal QtySold { get; init; }
    /// <summary>
    /// LastSale and DaysSinceSale are nullable though QtySold is not, so readers must handle rows
    /// without a sale date.
    /// </summary>
    public DateOnly? LastSale { get; init; }
    public int? DaysSinceSale { get; init; }
    public decimal DailyDemand { get; init; }
    /// <summary>
    /// Nullable though DailyDemand is not; readers must handle a missing value.
    /// </summary>
    public decimal? DaysOfCover { get; init; }
    public string? Class { get; init; }
    public string? Action { get; init; }
}
