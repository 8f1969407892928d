/*
 * Describes one recorded approval step on a document, naming the entity by type and id, the
 * action, who took it, when and at which level.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record ApprovalHistoryResponse
{
    public int Id { get; init; }
    public string EntityType { get; init; }
    public int EntityId { get; init; }
    public string DocumentNo { get; init; }
    public string ApprovalAction { get; init; }
    public string ApprovedBy { get; init; }
    public DateTime ApprovedOn { get; init; }
    public string Remarks { get; init; }
    public int Level { get; init; }
}
