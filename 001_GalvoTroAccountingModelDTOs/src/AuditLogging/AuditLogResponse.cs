using System;

namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

/// <summary>
/// Response DTO for audit log
/// </summary>
public sealed record AuditLogResponse
{
    /// <summary>Primary key</summary>
    public long Id { get; init; }

    /// <summary>Company ID (NULL for system)</summary>
    public int? CompanyId { get; init; }

    /// <summary>User ID who performed the action</summary>
    public string? UserId { get; init; }

    /// <summary>Username for display</summary>
    public string? UserName { get; init; }

    /// <summary>Action performed</summary>
    public string Action { get; init; }

    /// <summary>Entity type</summary>
    public string EntityType { get; init; }

    /// <summary>Entity ID</summary>
    public string? EntityId { get; init; }

    /// <summary>Entity name or description</summary>
    public string? EntityName { get; init; }

    /// <summary>Timestamp</summary>
    public DateTime Timestamp { get; init; }

    /// <summary>IP address of the client</summary>
    public string? IpAddress { get; init; }

    /// <summary>User agent/browser information</summary>
    public string? UserAgent { get; init; }

    /// <summary>JSON representation of old values</summary>
    public string? OldValues { get; init; }

    /// <summary>JSON representation of new values</summary>
    public string? NewValues { get; init; }

    /// <summary>Additional remarks</summary>
    public string? Remarks { get; init; }
}
