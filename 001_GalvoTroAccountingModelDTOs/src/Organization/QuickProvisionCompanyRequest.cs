namespace GalvoTro.Accounting.Model.DTOs.Organization;

public sealed record QuickProvisionCompanyRequest
{
    public required long BusinessUnitId { get; init; }
    public required string Name { get; init; }

    // nullable types → sent as JSON null when not selected
    public string? VerticalType { get; init; }
    public string? IndustryName { get; init; }
    public string? CategoryName { get; init; }
    public string? SubCategoryName { get; init; }
}
