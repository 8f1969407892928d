namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

/// <summary>
/// Response DTO for a single audit log detail entry (property-level change).
/// </summary>
public sealed record AuditLogDetailResponse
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
