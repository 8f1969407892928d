/*
 * Input for creating a customer compliance flag.
 */
namespace GalvoTro.Accounting.Model.DTOs.Customer;

public sealed record CreateCustomerComplianceFlagRequest
{
    public string? FlagType { get; init; }

    public string? FlagValue { get; init; }

    public DateOnly? FlagDate { get; init; }

    public string? Remarks { get; init; }

    /// <summary>
    /// Defaults to true when the caller omits it.
    /// </summary>
    public bool IsActive { get; init; } = true;
}
