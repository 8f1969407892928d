// Stands in for the native web view's bridge of the MAUI BlazorWebView: the real WebViewManager
// of Microsoft.AspNetCore.Components.WebView, with its messages carried over one WebSocket to a
// browser page (one manager for each page that connects).
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebView;
using Microsoft.Extensions.FileProviders;
using Microsoft.Web.WebView2.Core;

namespace MauiHost;

sealed class SocketWebViewManager : WebViewManager
{
    /// <summary>Messages of the host itself (not Blazor's) start with this on the socket.</summary>
    internal const string HostPrefix = "__host:";

    readonly Uri _appBaseUri;
    readonly WebSocket? _socket;
    readonly Channel<string> _outgoing = Channel.CreateUnbounded<string>();
    readonly ConcurrentDictionary<int, TaskCompletionSource<string>> _scripts = new();
    int _nextScript;

    public SocketWebViewManager(IServiceProvider services, Uri appBaseUri, IFileProvider files, string hostPage, WebSocket? socket)
        : base(services, Microsoft.AspNetCore.Components.Dispatcher.CreateDefault(), appBaseUri, files, new JSComponentConfigurationStore(), hostPage)
    {
        _appBaseUri = appBaseUri;
        _socket = socket;
    }

    public Microsoft.UI.Xaml.Controls.WebView2 WebView => new(new CoreWebView2(ExecuteScriptAsync));

    protected override void SendMessage(string message) => _outgoing.Writer.TryWrite(message);

    /// <summary>Asks the page to load another address.</summary>
    protected override void NavigateCore(Uri absoluteUri)
        => SendMessage(HostPrefix + JsonSerializer.Serialize(new { navigate = absoluteUri.ToString() }));

    /// <summary>Serves a file as the web view would: the app's files, the host page, Blazor's own scripts.</summary>
    public bool TryGetFile(string path, out int status, out Stream content, out IDictionary<string, string> headers)
        => TryGetResponseContent(new Uri(_appBaseUri, path.TrimStart('/')).ToString(), !Path.HasExtension(path),
            out status, out _, out content, out headers);

    /// <summary>Runs a script in the page; its JSON result comes back as a host message.</summary>
    async Task<string> ExecuteScriptAsync(string script)
    {
        int id = Interlocked.Increment(ref _nextScript);
        var result = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        _scripts[id] = result;
        SendMessage(HostPrefix + JsonSerializer.Serialize(new { id, script }));
        var done = await Task.WhenAny(result.Task, Task.Delay(TimeSpan.FromSeconds(30)));
        _scripts.TryRemove(id, out _);
        return done == result.Task ? result.Task.Result : "null";
    }

    /// <summary>Carries messages both ways until the page goes away.</summary>
    public async Task RunAsync(CancellationToken stop)
    {
        var socket = _socket!;
        var writer = Task.Run(async () =>
        {
            await foreach (var message in _outgoing.Reader.ReadAllAsync(stop))
                await socket.SendAsync(Encoding.UTF8.GetBytes(message), WebSocketMessageType.Text, true, stop);
        }, stop);

        var buffer = new byte[64 * 1024];
        var text = new MemoryStream();
        try
        {
            while (socket.State == WebSocketState.Open)
            {
                var frame = await socket.ReceiveAsync(buffer, stop);
                if (frame.MessageType == WebSocketMessageType.Close)
                    break;
                text.Write(buffer, 0, frame.Count);
                if (!frame.EndOfMessage)
                    continue;
                string message = Encoding.UTF8.GetString(text.GetBuffer(), 0, (int)text.Length);
                text.SetLength(0);

                if (message.StartsWith(HostPrefix, StringComparison.Ordinal))
                {
                    using var reply = JsonDocument.Parse(message[HostPrefix.Length..]);
                    if (_scripts.TryGetValue(reply.RootElement.GetProperty("id").GetInt32(), out var waiting))
                        waiting.TrySetResult(reply.RootElement.GetProperty("result").GetString() ?? "null");
                }
                else
                {
                    MessageReceived(_appBaseUri, message);
                }
            }
        }
        catch (Exception e) when (e is WebSocketException or OperationCanceledException)
        {
        }
        finally
        {
            _outgoing.Writer.TryComplete();
            try { await writer; } catch (Exception) { }
        }
    }
}
