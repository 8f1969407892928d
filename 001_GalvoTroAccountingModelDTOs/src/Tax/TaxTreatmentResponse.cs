/*
 * Records for reading, creating and updating tax treatments. The response fills unset strings and
 * the row version with empty values. Create takes the code and name, while update carries no code,
 * only name, description and a required row version.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record TaxTreatmentResponse
{
    public int Id { get; init; }
    public string TreatmentCode { get; init; } = string.Empty;
    public string TreatmentName { get; init; } = string.Empty;
    public string Description { get; init; } = string.Empty;
    public bool IsActive { get; init; }
    public DateTime CreatedOn { get; init; }
    public string CreatedBy { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to an empty array, not null, when unset.
    /// </summary>
    public byte[] RowVersion { get; init; } = Array.Empty<byte>();
}

public sealed record CreateTaxTreatmentRequest
{
    public required string TreatmentCode { get; init; }
    public required string TreatmentName { get; init; }
    /// <summary>
    /// Unlike the response, this has no default, so it is null when omitted.
    /// </summary>
    public string Description { get; init; }
}

public sealed record UpdateTaxTreatmentRequest
{
    public required string TreatmentName { get; init; }
    public string Description { get; init; }
    public required byte[] RowVersion { get; init; }
}
