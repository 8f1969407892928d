/*
 * Immutable record returned for a stored status change. It holds the create request's fields plus
 * an id, the change time and who made the change.
 */
namespace GalvoTro.Accounting.Model.DTOs.DocumentStock;

public sealed record DocumentStatusHistoryResponse
{
    public int Id { get; init; }
    public string EntityType { get; init; }
    public int EntityId { get; init; }
    public string DocumentNo { get; init; }
    public string? FromStatus { get; init; }
    public string ToStatus { get; init; }
    public DateTime ChangedOn { get; init; }
    public string ChangedBy { get; init; }
    public string? Remarks { get; init; }
}
