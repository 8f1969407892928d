// Put into the host page by BrowserHost before blazor.webview.js: stands in for the native web
// view's message channel (window.external) over a WebSocket, and starts Blazor.
(function () {
    var prefix = '__host:', queue = [], handlers = [];
    var socket = new WebSocket(location.origin.replace(/^http/, 'ws') + '/_host/socket');
    socket.onopen = function () { queue.forEach(function (m) { socket.send(m); }); queue = null; };
    socket.onmessage = function (e) {
        if (!e.data.startsWith(prefix)) { handlers.forEach(function (h) { h(e.data); }); return; }
        var m = JSON.parse(e.data.substring(prefix.length));
        if (m.navigate) { location.href = m.navigate; return; }
        var result;
        try { result = JSON.stringify((0, eval)(m.script)); } catch (err) { console.error(err); }
        socket.send(prefix + JSON.stringify({ id: m.id, result: result === undefined ? 'null' : result }));
    };
    window.external = {
        sendMessage: function (m) { if (queue) queue.push(m); else socket.send(m); },
        receiveMessage: function (h) { handlers.push(h); }
    };
    document.addEventListener('DOMContentLoaded', function () { Blazor.start(); });
})();
