/* PC page: connects to the monitor websocket and shows its state. */
(function () {
    function show(text) { document.getElementById('state').textContent = text; }
    ComWS(PC_CFG.ws, {
        open: function () { show('connected'); },
        message: function () { },
        close: function () { show('closed'); }
    });
})();
