/*
 * One selectable company entry in the bootstrap payload; the three text fields default to empty
 * strings rather than null.
 */
namespace GalvoTro.Accounting.Model.DTOs.Bootstrap;

public sealed record BootstrapCompanyItem
{
    public int Id { get; init; }

    public string CompanyCode { get; init; } = string.Empty;

    public string CompanyName { get; init; } = string.Empty;

    public string LegalName { get; init; } = string.Empty;

    public bool IsActive { get; init; }
}
