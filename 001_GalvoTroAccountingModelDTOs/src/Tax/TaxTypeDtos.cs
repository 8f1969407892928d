/*
 * Shapes tax types for a list, a full read, create and update. The code is given only on create,
 * while update changes the name, description and active flag and sends RowVersion back.
 */
namespace GalvoTro.Accounting.Model.DTOs.Tax;

public sealed record TaxTypeListItem
{
    public int Id { get; init; }
    public string TaxTypeCode { get; init; } = string.Empty;
    public string TaxTypeName { get; init; } = string.Empty;
    public bool IsActive { get; init; }
}

public sealed record TaxTypeResponse
{
    public int Id { get; init; }
    public string TaxTypeCode { get; init; } = string.Empty;
    public string TaxTypeName { get; init; } = string.Empty;
    public string? Description { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = [];
}

public sealed record CreateTaxTypeRequest
{
    public string TaxTypeCode { get; init; } = string.Empty;
    public string TaxTypeName { get; init; } = string.Empty;
    public string? Description { get; init; }
}

public sealed record UpdateTaxTypeRequest
{
    public string TaxTypeName { get; init; } = string.Empty;
    public string? Description { get; init; }
    /// <summary>
    /// No default, so an update that omits it sends false.
    /// </summary>
    public bool IsActive { get; init; }
    /// <summary>
    /// An empty array when unset, so the property is never null by default.
    /// </summary>
    public byte[] RowVersion { get; init; } = [];
}
