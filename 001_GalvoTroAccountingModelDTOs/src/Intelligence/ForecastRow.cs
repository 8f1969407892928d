namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

/// <summary>One period of the baseline sales forecast.  A label plus either an
/// <c>Actual</c> figure (a recorded past period) or a <c>Forecast</c> ± <c>Lower</c>/<c>Upper</c> interval, with the
/// same period a year earlier (<c>LastYear</c>) and the growth <c>YoYPct</c> where available.</summary>
public sealed record ForecastRow
{
    public string Label { get; init; }
    public DateOnly PeriodStart { get; init; }
    public string Kind { get; init; }            // Actual | Forecast
    /// <summary>
    /// Set on Actual rows; Forecast rows carry Forecast with its Lower/Upper band instead, so check
    /// Kind first.
    /// </summary>
    public decimal? Actual { get; init; }
    public decimal? Forecast { get; init; }
    public decimal? Lower { get; init; }
    public decimal? Upper { get; init; }
    public decimal? LastYear { get; init; }
    /// <summary>
    /// Null, not zero, when growth is unavailable.
    /// </summary>
    public decimal? YoYPct { get; init; }
    public string Method { get; init; }
}
