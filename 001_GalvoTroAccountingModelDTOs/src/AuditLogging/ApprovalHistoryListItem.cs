using System;

namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

/// <summary>
/// Approval history list item response for a specific entity
/// </summary>
public sealed record ApprovalHistoryListItem
{
    public int Id { get; init; }

    public string EntityType { get; init; }

    /// <summary>
    /// An int here, while AuditLogResponse carries EntityId as a string, so convert before matching
    /// them.
    /// </summary>
    public int EntityId { get; init; }

    public string ApprovalAction { get; init; }

    public string ApprovedBy { get; init; }

    public DateTime ApprovedOn { get; init; }

    public int Level { get; init; }
}
