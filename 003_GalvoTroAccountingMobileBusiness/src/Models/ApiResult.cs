using System.Text.Json.Serialization;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Models;

/// <summary>Every endpoint returns this shape — mirrors Web.UI's ApiResult&lt;T&gt;.</summary>
public sealed class ApiResult<T> : IApiEnvelope
{
    public bool Success { get; set; }

    public string Message { get; set; } = string.Empty;

    public T? Data { get; set; }

    public List<string> Errors { get; set; } = [];

    /// <summary>Not on the wire — set where the request behind this result failed before it
    /// reached the server. See <see cref="ApiStatus.IsTransient"/>.</summary>
    [JsonIgnore]
    public bool IsTransient { get; set; }

    /// <summary>Trace identifier of the failure; left out of the payload when null.</summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? TraceId { get; set; }

    /// <summary>
    /// Data stays default and IsTransient false; callers set IsTransient where it applies.
    /// </summary>
    public static ApiResult<T> Fail(string message, List<string>? errors = null) =>
        new() { Success = false, Message = message, Errors = errors ?? [] };

    /// <summary>The text to show for this failure; see <see cref="Services.J.Error{T}"/>.</summary>
    public string Error(string fallback) => Services.J.Error(this, fallback);
}

/// <summary>Paginated list payload — mirrors Web.UI's PagedResult&lt;T&gt;.</summary>
public sealed class PagedResult<T> : IApiEnvelope
{
    /// <summary>
    /// These defaults make a result built without these fields read as success.
    /// </summary>
    public bool Success { get; set; } = true;

    public string Message { get; set; } = "Success";

    /// <summary>
    /// Initialised empty so even a failed result can be enumerated.
    /// </summary>
    public List<T> Data { get; set; } = [];

    public int CurrentPage { get; set; }

    public int PageSize { get; set; }

    public int TotalCount { get; set; }

    public int TotalPages { get; set; }

    public bool HasPrevious { get; set; }

    public bool HasNext { get; set; }

    /// <summary>See <see cref="ApiResult{T}.IsTransient"/>.</summary>
    [JsonIgnore]
    public bool IsTransient { get; set; }

    /// <summary>
    /// Paging values stay zero and Data stays empty rather than null.
    /// </summary>
    public static PagedResult<T> Fail(string message) =>
        new() { Success = false, Message = message };
}

/// <summary>
/// Wire shape of a paginated response: the server sends these fields flat alongside the
/// envelope (see <c>PagedResponseResult</c>), which the shared
/// <see cref="ApiStatusExtensions.ReadResultAsync{TData}"/> folds into <see cref="PagedResult{T}"/>.
/// </summary>
internal sealed class PagedResponseData<T>
{
    /// <summary>
    /// The same paging fields as PagedResult, without the envelope fields.
    /// </summary>
    public List<T> Data { get; set; } = [];

    public int CurrentPage { get; set; }

    public int PageSize { get; set; }

    public int TotalCount { get; set; }

    public int TotalPages { get; set; }

    public bool HasPrevious { get; set; }

    public bool HasNext { get; set; }
}
