/*
 * Three sealed records carry GST registration data: one response shape, which adds branch and
 * state names, and create and update request shapes. The create request defaults its required
 * strings to empty and IsActive to true. The update request has no defaults and carries a
 * RowVersion byte array like the response's.
 */
namespace GalvoTro.Accounting.Model.DTOs.GstCompliance;

public sealed record GstRegistrationResponse
{
    public int Id { get; init; }
    public int? BranchId { get; init; }
    public string BranchName { get; init; }
    public string Gstin { get; init; }
    public string LegalName { get; init; }
    public string? TradeName { get; init; }
    public string RegistrationType { get; init; }
    public int StateId { get; init; }
    public string StateName { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string Status { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// Nullable byte array, the same type as RowVersion on the update request.
    /// </summary>
    public byte[]? RowVersion { get; init; }
}

public sealed record CreateGstRegistrationRequest
{
    public int? BranchId { get; init; }
    public string Gstin { get; init; } = string.Empty;
    public string LegalName { get; init; } = string.Empty;
    public string? TradeName { get; init; }
    public string RegistrationType { get; init; } = string.Empty;
    public int StateId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    /// <summary>
    /// Optional here, while the response's Status is a non-nullable string.
    /// </summary>
    public string? Status { get; init; }
    /// <summary>
    /// An object built without setting IsActive gets true.
    /// </summary>
    public bool IsActive { get; init; } = true;
}

public sealed record UpdateGstRegistrationRequest
{
    public int? BranchId { get; init; }
    public string Gstin { get; init; }
    public string LegalName { get; init; }
    public string? TradeName { get; init; }
    public string RegistrationType { get; init; }
    public int StateId { get; init; }
    public DateOnly? EffectiveFrom { get; init; }
    public DateOnly? EffectiveTo { get; init; }
    public string? Status { get; init; }
    /// <summary>
    /// No initializer, so an update built without setting IsActive gets false, unlike the create
    /// request's true.
    /// </summary>
    public bool IsActive { get; init; }
    public byte[]? RowVersion { get; init; }
}
