/*
 * Lets the trade UI library talk to the server through the app's IApiClient by forwarding each
 * call and copying the ApiResult's success flag, message and data into a TradeResult.
 */
using GalvoTro.Accounting.Mobile.BusinessApp.Models;
using GalvoTro.Accounting.Trade.UI;

namespace GalvoTro.Accounting.Mobile.BusinessApp.Services;

public sealed class TradeApi : ITradeApi
{
    private readonly IApiClient _api;
    public TradeApi(IApiClient api) => _api = api;

    private static TradeResult<T> Map<T>(ApiResult<T> r) =>
        new(r.Success, r.Message, r.Data);

    /// <summary>
    /// These methods pass no cancellation token to the client.
    /// </summary>
    public async Task<TradeResult<T>> GetAsync<T>(string url) => Map(await _api.GetAsync<T>(url));
    public async Task<TradeResult<T>> PostAsync<T>(string url, object? body = null) => Map(await _api.PostAsync<T>(url, body));
    public async Task<TradeResult<T>> PutAsync<T>(string url, object body) => Map(await _api.PutAsync<T>(url, body));
    public async Task<TradeResult<T>> DeleteAsync<T>(string url) => Map(await _api.DeleteAsync<T>(url));
}
