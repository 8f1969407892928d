namespace GalvoTro.Accounting.Model;

/// <summary>
/// The outcome of one trade API call as the trade screens see it: the success flag, the
/// server's message and the data. Hosts build it from their own API envelope.
/// </summary>
public sealed record TradeResult<T>(bool Success, string Message, T? Data);
