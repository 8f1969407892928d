/*
 * Holds the full, immutable detail of one API error log entry, including its stack trace, user,
 * address and resolution.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record ApiErrorLogResponse
{
    public long Id { get; init; }
    public string? RequestPath { get; init; }
    public string? HttpMethod { get; init; }
    public string ErrorMessage { get; init; }
    public string? StackTrace { get; init; }
    public string? ExceptionType { get; init; }
    public string? UserId { get; init; }
    public string? IpAddress { get; init; }
    public DateTime OccurredOn { get; init; }
    public bool IsResolved { get; init; }
    /// <summary>
    /// ResolvedBy and ResolvedOn are nullable, so an unresolved entry can leave both empty, and
    /// nothing here ties them to IsResolved.
    /// </summary>
    public string? ResolvedBy { get; init; }
    public DateTime? ResolvedOn { get; init; }
}
