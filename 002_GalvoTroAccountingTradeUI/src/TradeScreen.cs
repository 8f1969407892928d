using GalvoTro.Accounting.Model;
using Microsoft.AspNetCore.Components;

namespace GalvoTro.Accounting.Trade.UI;

/// <summary>
/// Base of the trade pages: the host's API, a busy flag and the error and notice lines that
/// TradePage shows.
/// </summary>
public abstract class TradeScreen : ComponentBase
{
    [Inject] protected ITradeApi Api { get; set; } = default!;

    /// <summary>True while a call made through Run is in flight.</summary>
    protected bool Busy { get; set; }

    protected string? Error { get; set; }

    protected string? Notice { get; set; }

    /// <summary>
    /// Makes one API call: clears the messages, sets Busy while it runs, and gives the data on
    /// success (showing <paramref name="success"/> as the notice when given). On failure the
    /// server's message becomes the error and the result is default (null, false, 0).
    /// </summary>
    protected async Task<T?> Run<T>(Func<Task<TradeResult<T>>> call, string? success = null)
    {
        Error = null;
        Notice = null;
        Busy = true;
        try
        {
            var result = await call();
            if (!result.Success)
            {
                Error = result.Message;
                return default;
            }
            Notice = success;
            return result.Data;
        }
        finally
        {
            Busy = false;
        }
    }
}
