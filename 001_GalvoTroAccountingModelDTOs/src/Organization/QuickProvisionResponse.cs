/*
 * Immutable record carrying an external tenant id and application code, both required at
 * initialization.
 */
namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record QuickProvisionResponse
{
    public required int ExternalTenantId { get; init; }
    public required string ApplicationCode { get; init; }
}
