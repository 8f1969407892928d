/*
 * Immutable request record describing one status transition to be recorded for a document.
 */
namespace GalvoTro.Accounting.Model.DTOs.DocumentStock;

public sealed record CreateDocumentStatusHistoryRequest
{
    public string EntityType { get; init; }
    public int EntityId { get; init; }
    public string DocumentNo { get; init; }
    /// <summary>
    /// Nullable, while ToStatus is not.
    /// </summary>
    public string? FromStatus { get; init; }
    public string ToStatus { get; init; }
    public string? Remarks { get; init; }
}
