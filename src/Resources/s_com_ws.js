/* Websocket helper of the pages: opens ws://<this host><path> and hands its events on. */
function ComWS(path, handlers) {
    var ws = new WebSocket('ws://' + location.host + path);
    ws.binaryType = 'blob';
    ws.onopen = function () { handlers.open(ws); };
    ws.onmessage = function (e) { handlers.message(ws, e.data); };
    ws.onclose = function () { handlers.close(ws); };
    return ws;
}
