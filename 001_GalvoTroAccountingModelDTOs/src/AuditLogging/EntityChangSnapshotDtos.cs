/*
 * Records for entity change snapshots: a create request checked by data annotations, a full
 * response that carries the snapshot JSON, and a list item with the same fields except that JSON.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record EntityChangeSnapshotResponse
{
    public long Id { get; init; }
    public string EntityType { get; init; } = default!;
    public int EntityId { get; init; }
    public string SnapshotJson { get; init; } = default!;
    public string? SnapshotReason { get; init; }
    public DateTime CapturedOn { get; init; }
    public string CapturedBy { get; init; } = default!;
}

public sealed record CreateEntityChangeSnapshotRequest
{
    [Required]
    [MaxLength(50)]
    public string EntityType { get; init; } = default!;

    /// <summary>
    /// Required on a non-nullable int cannot fail because the value is never null, so an omitted
    /// EntityId stays zero and still passes validation.
    /// </summary>
    [Required]
    public int EntityId { get; init; }

    [Required]
    public string SnapshotJson { get; init; } = default!;

    [MaxLength(120)]
    public string? SnapshotReason { get; init; }
}

public sealed record EntityChangeSnapshotListItem
{
    public long Id { get; init; }
    public string EntityType { get; init; } = default!;
    public int EntityId { get; init; }
    public string? SnapshotReason { get; init; }
    public DateTime CapturedOn { get; init; }
    public string CapturedBy { get; init; } = default!;
}
