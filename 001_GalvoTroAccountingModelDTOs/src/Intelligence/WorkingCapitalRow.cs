/*
 * Immutable record for one named metric; unset Metric and Meaning default to empty, Unit to
 * "currency" and Status to "ok".
 */
namespace GalvoTro.Accounting.Model.DTOs.Intelligence;

public sealed record WorkingCapitalRow
{
    public string Metric { get; init; } = "";
    public decimal Value { get; init; }
    public string Unit { get; init; } = "currency";
    public string Meaning { get; init; } = "";
    public string Status { get; init; } = "ok";
}
