namespace GalvoTro.Accounting.Model.DTOs.Store;

/// <summary>
/// Update payload for product document.
/// </summary>
public sealed record UpdateProductDocumentRequest
{
    /// <summary>
    /// Gets required document type identifier.
    /// </summary>
    public required int DocumentTypeId { get; init; }

    /// <summary>
    /// Gets public title.
    /// </summary>
    public string? Title { get; init; }

    /// <summary>
    /// Gets required public Url.
    /// </summary>
    public required string Url { get; init; }

    /// <summary>
    /// Gets display order.
    /// </summary>
    public int SortOrder { get; init; }

    /// <summary>
    /// Gets whether document is published.
    /// </summary>
    public bool IsActive { get; init; }

    /// <summary>
    /// Gets required concurrency token.
    /// </summary>
    public required byte[] RowVersion { get; init; }
}
