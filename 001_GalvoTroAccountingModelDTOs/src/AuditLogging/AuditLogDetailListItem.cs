namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

/// <summary>
/// List item DTO for audit log detail (property-level change) entries.
/// </summary>
public sealed record AuditLogDetailListItem
{
    /// <summary>Primary key (BIGINT IDENTITY)</summary>
    public long Id { get; init; }

    /// <summary>Parent audit log ID</summary>
    public long AuditLogId { get; init; }

    /// <summary>Name of the property that changed</summary>
    public string PropertyName { get; init; }

    /// <summary>Previous value</summary>
    public string? OldValue { get; init; }

    /// <summary>New value</summary>
    public string? NewValue { get; init; }
}
