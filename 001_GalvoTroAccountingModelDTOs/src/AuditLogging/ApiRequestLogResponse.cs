/*
 * Carries the full detail of one logged API request: the list item's fields plus user, IP address,
 * user agent, response time and both bodies.
 */
namespace GalvoTro.Accounting.Model.DTOs.AuditLogging;

public sealed record ApiRequestLogResponse
{
    public long Id { get; init; }
    public string RequestPath { get; init; }
    public string HttpMethod { get; init; }
    public int? StatusCode { get; init; }
    public string UserId { get; init; }
    public string IpAddress { get; init; }
    public DateTime RequestTimestamp { get; init; }
    /// <summary>
    /// Nullable, as are StatusCode and DurationMs, so these may hold no value.
    /// </summary>
    public DateTime? ResponseTimestamp { get; init; }
    public int? DurationMs { get; init; }
    public string RequestBody { get; init; }
    public string ResponseBody { get; init; }
    public string UserAgent { get; init; }
}
