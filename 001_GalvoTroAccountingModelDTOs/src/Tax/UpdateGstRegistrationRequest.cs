/*
 * Input for changing a registration; it carries no Gstin, StateId, BranchId or EffectiveFrom.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record UpdateGstRegistrationRequest
{
    public string? LegalName { get; init; }
    public string? TradeName { get; init; }
    public string? RegistrationType { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Status { get; init; }

    /// <summary>
    /// Required, so every initializer must supply this byte array.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
