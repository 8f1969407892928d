/*
 * Shapes documents attached to a product, each of a document type, and the document types
 * themselves. The create request has no ProductId, so the product is not part of its body.
 */
namespace GalvoTro.Accounting.Model.DTOs.Store;

public sealed record ProductDocumentResponse
{
    public int Id { get; init; }
    public int ProductId { get; init; }
    public int DocumentTypeId { get; init; }
    public string? DocumentTypeName { get; init; }
    public string? Title { get; init; }
    /// <summary>
    /// The default! initializers on Url and RowVersion leave them null until set.
    /// </summary>
    public string Url { get; init; } = default!;
    public int SortOrder { get; init; }
    public bool IsActive { get; init; }
    public byte[] RowVersion { get; init; } = default!;
}

public sealed record CreateProductDocumentRequest
{
    public int DocumentTypeId { get; init; }
    public string? Title { get; init; }
    public string Url { get; init; } = "";
    public int SortOrder { get; init; }
    public bool IsActive { get; init; } = true;
}

public sealed record ProductDocumentTypeResponse
{
    public int Id { get; init; }
    public string Code { get; init; } = null!;
    public string Name { get; init; } = null!;
    public bool IsActive { get; init; }
}
