/*
 * Carries only the error details a caller supplies; it has no Id, user, address, time or
 * resolution fields.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record CreateApiErrorLogRequest
{
    public string? RequestPath { get; init; }
    public string? HttpMethod { get; init; }
    public string ErrorMessage { get; init; }
    public string? StackTrace { get; init; }
    public string? ExceptionType { get; init; }
}
