/*
 * Output shape of a stored customer compliance flag: the create fields plus its own Id, owning
 * CustomerId and a RowVersion byte array.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CustomerComplianceFlagResponse
{
    public int Id { get; init; }

    public int CustomerId { get; init; }

    public string? FlagType { get; init; }

    public string? FlagValue { get; init; }

    public DateOnly? FlagDate { get; init; }

    public string? Remarks { get; init; }

    public bool IsActive { get; init; }

    public byte[]? RowVersion { get; init; }
}
