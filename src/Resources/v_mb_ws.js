/* Phone page: sends its size, shows the size of the PC's screen and draws each frame. */
(function () {
    var img = document.getElementById('screen');
    function show(id, text) { document.getElementById(id).textContent = text; }
    ComWS(MB_CFG.ws, {
        open: function (ws) {
            show('state', 'connected');
            ws.send('#SCF#:::W:' + window.innerWidth + ',H:' + window.innerHeight);
        },
        message: function (ws, data) {
            if (typeof data === 'string') {
                var m = /^#SCF#:::\{W:(\d+),H:(\d+)\}$/.exec(data);
                show('host', m ? 'PC ' + m[1] + 'x' + m[2] : 'the PC serves one phone at a time');
                return;
            }
            var old = img.src;
            img.src = URL.createObjectURL(data);
            if (old) { URL.revokeObjectURL(old); }
        },
        close: function () { show('state', 'closed'); }
    });
})();
