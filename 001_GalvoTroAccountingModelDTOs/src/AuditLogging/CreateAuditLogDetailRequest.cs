namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

/// <summary>
/// Request DTO for creating an audit log detail entry (property-level change).
/// </summary>
public sealed record CreateAuditLogDetailRequest
{
    /// <summary>Parent audit log ID</summary>
    public long AuditLogId { get; init; }

    /// <summary>Name of the property that changed</summary>
    public string PropertyName { get; init; }

    /// <summary>Previous value</summary>
    public string? OldValue { get; init; }

    /// <summary>New value</summary>
    public string? NewValue { get; init; }
}
