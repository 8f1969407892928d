/*
 * Holds a shortened, immutable view of one API error log entry, with value equality as a sealed
 * record.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record ApiErrorLogListItem
{
    public long Id { get; init; }
    public string? RequestPath { get; init; }
    public string? HttpMethod { get; init; }
    public string? ExceptionType { get; init; }
    public DateTime OccurredOn { get; init; }
    public bool IsResolved { get; init; }
}
