using GalvoTro.Accounting.Model;

namespace GalvoTro.Accounting.Trade.UI;

/// <summary>
/// The Trade screens' view of a host's back-office API. Each host binds this to its own
/// API service, so the UI here stays free of the host's types.
/// </summary>
public interface ITradeApi
{
    /// <summary>
    /// Results carry a Success flag. Callers such as Lookup check it before reading Data.
    /// </summary>
    Task<TradeResult<T>> GetAsync<T>(string url);
    Task<TradeResult<T>> PostAsync<T>(string url, object? body = null);
    Task<TradeResult<T>> PutAsync<T>(string url, object body);
    Task<TradeResult<T>> DeleteAsync<T>(string url);
}
