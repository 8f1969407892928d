using System.Text.Json;
using GalvoTro.Accounting.Trade.UI;

namespace TradeUI.Tests;

/// <summary>
/// The trade API as the tests answer it: each route (verb and URL start) gives the test's own
/// data, or a <see cref="Failure"/>; every call is recorded. A URL with no route fails.
/// </summary>
public sealed class FakeTradeApi : ITradeApi
{
    public sealed record Failure(string Message);

    public List<(string Verb, string Url, object? Body)> Calls { get; } = [];

    readonly List<(string Verb, string Prefix, Func<object?, object?> Answer)> routes = [];

    /// <summary>The latest route given for a URL wins.</summary>
    public FakeTradeApi On(string verb, string prefix, Func<object?, object?> answer)
    {
        routes.Insert(0, (verb, prefix, answer));
        return this;
    }

    public FakeTradeApi On(string verb, string prefix, object? data) => On(verb, prefix, _ => data);

    public IEnumerable<string> Urls(string verb) => Calls.Where(c => c.Verb == verb).Select(c => c.Url);

    public T Body<T>(string verb, string prefix) => (T)Calls.Last(c => c.Verb == verb && c.Url.StartsWith(prefix)).Body!;

    Task<TradeResult<T>> Answer<T>(string verb, string url, object? body)
    {
        lock (Calls) Calls.Add((verb, url, body));
        var route = routes.FirstOrDefault(r => r.Verb == verb && url.StartsWith(r.Prefix, StringComparison.Ordinal));
        if (route.Answer is null)
            return Task.FromResult(new TradeResult<T>(false, $"No answer for {verb} {url}", default));
        object? data = route.Answer(body);
        if (data is Failure f)
            return Task.FromResult(new TradeResult<T>(false, f.Message, default));
        // Anonymous objects reach JsonElement callers (Lookup, Labels) the way the wire would.
        T value = data is T t ? t : JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(data, Web), Web)!;
        return Task.FromResult(new TradeResult<T>(true, "", value));
    }

    static readonly JsonSerializerOptions Web = new(JsonSerializerDefaults.Web);

    public Task<TradeResult<T>> GetAsync<T>(string url) => Answer<T>("GET", url, null);
    public Task<TradeResult<T>> PostAsync<T>(string url, object? body = null) => Answer<T>("POST", url, body);
    public Task<TradeResult<T>> PutAsync<T>(string url, object body) => Answer<T>("PUT", url, body);
    public Task<TradeResult<T>> DeleteAsync<T>(string url) => Answer<T>("DELETE", url, null);
}
