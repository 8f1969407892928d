/*
 * Records that carry audit log data: a create request checked by data annotations, and two
 * read-only shapes for listing entries and for showing a document's history, each reduced to who
 * acted, what happened and when.
 */
using System.ComponentModel.DataAnnotations;

namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record CreateAuditLogRequest
{
    [Required] [MaxLength(30)] public string Action { get; init; } = default!;

    [Required] [MaxLength(60)] public string EntityType { get; init; } = default!;

    [Required] [MaxLength(36)] public string EntityId { get; init; } = default!;

    [MaxLength(120)] public string? EntityName { get; init; }
    /// <summary>
    /// OldValues and NewValues have no MaxLength, so validation sets no size limit on them, unlike
    /// the other text fields in this request.
    /// </summary>
    public string? OldValues { get; init; }
    public string? NewValues { get; init; }
    [MaxLength(400)] public string? Remarks { get; init; }
}

public sealed record AuditLogListItem
{
    public long Id { get; init; }
    public string UserName { get; init; } = default!;
    public string Action { get; init; } = default!;
    public string EntityType { get; init; } = default!;
    public string? EntityName { get; init; }
    public DateTime Timestamp { get; init; }
}

public sealed record DocumentHistoryItem
{
    public DateTime Timestamp { get; init; }
    public string UserName { get; init; } = default!;
    public string What { get; init; } = default!;
}
