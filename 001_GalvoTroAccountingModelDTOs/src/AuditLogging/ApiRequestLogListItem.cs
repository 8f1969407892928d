/*
 * Carries a short summary of one logged API request for list views, without bodies, caller
 * identity or client details.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record ApiRequestLogListItem
{
    public long Id { get; init; }
    public string RequestPath { get; init; }
    public string HttpMethod { get; init; }
    public int? StatusCode { get; init; }
    public int? DurationMs { get; init; }
    public DateTime RequestTimestamp { get; init; }
}
