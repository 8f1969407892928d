/*
 * Immutable record returning one compliance flag to API callers, tied to its owning vendor by
 * VendorId.
 */
namespace GalvoTro.Accounting.Model.DTOs.Vendor;

/// <summary>
/// API response shape for vendor compliance flags.
/// </summary>
public sealed record VendorComplianceFlagResponse
{
    public int Id { get; init; }

    public int VendorId { get; init; }

    public string FlagType { get; init; } = null!;

    public string FlagValue { get; init; } = null!;

    public DateOnly? FlagDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }

    /// <summary>
    /// The null! initializer only silences nullable warnings, so an unset record still holds null.
    /// </summary>
    public byte[] RowVersion { get; init; } = null!;
}
