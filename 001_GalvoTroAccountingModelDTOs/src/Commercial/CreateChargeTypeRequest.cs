/*
 * Immutable input record for creating a charge type; unlike the response record it has no Id or
 * version bytes.
 */
namespace GalvoTro.Accounting.Model.DTOs.Commercial;

public sealed record CreateChargeTypeRequest
{
    public string? ChargeCode { get; init; }
    public string? ChargeName { get; init; }
    public string? ChargeCategory { get; init; }
    public decimal? DefaultRate { get; init; }
    public bool IsPercentage { get; init; }
    public bool IsTaxable { get; init; }
    /// <summary>
    /// Starts as true, so an initializer that omits it yields an active charge type.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
