/*
 * Immutable record holding the input for creating a GST registration; seven of its nine properties
 * may be left null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record CreateGstRegistrationRequest
{
    public int? BranchId { get; init; }
    /// <summary>
    /// Gstin and StateId are required members, so every object initializer must set both.
    /// </summary>
    public required string Gstin { get; init; }
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? RegistrationType { get; init; }
    public required int StateId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Status { get; init; }
}
