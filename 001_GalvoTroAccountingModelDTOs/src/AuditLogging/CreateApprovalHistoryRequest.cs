/*
 * Input for recording an approval step; unlike the response, it has no Id, ApprovedBy or
 * ApprovedOn.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record CreateApprovalHistoryRequest
{
    public string EntityType { get; init; }
    public int EntityId { get; init; }
    public string DocumentNo { get; init; }
    public string ApprovalAction { get; init; }
    public string Remarks { get; init; }
    public int Level { get; init; }
}
