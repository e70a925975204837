/*
 * Runs the local web server. Start binds a TcpListener, opens the home page in a browser and then
 * loops: it posts one asynchronous accept at a time and waits on tcpClientConnected until the
 * accept callback signals that a client arrived. The callback reads the request header and hands
 * websocket URLs to the main handler. It answers page, script and icon requests from embedded
 * resources, filling $...$ placeholders built by AddReplacesEx and by the main handler. The
 * listener, port, session Guid and license flag are static, while the status belongs to the
 * instance, and Stop tears everything down in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Solrofen.Utils;
using Solrofen.Utils.Types;
using Solrofen.License;
using Solrofen.Screen;


namespace Solrofen.WebServer
{
    public sealed class Server : WSServer
    {
        public const string ERR403 = "<html><title>403</title><body><font color='red'>403:</font>$MESSAGE$</body></html>";
        /// <summary>
        /// Err404 replaces $MESSAGE$ with the HTML-encoded message before sending this page.
        /// </summary>
        public const string ERR404 = "<html><title>404</title><body><font color='red'>404:</font>$MESSAGE$</body></html>";
        
        /// <summary>
        /// Static, so it outlives any one instance; only the constructor sets it, to true, when
        /// Online.Ready holds and the license value from Online.plus passes Restrict.IsGoodLicense,
        /// and nothing in this class resets it.
        /// </summary>
        private static bool _good = false;
        /// <summary>
        /// Static listener, created by Start and stopped and cleared by Stop inside the _lock
        /// block.
        /// </summary>
        private static TcpListener _server = null;
        /// <summary>
        /// Held by Stop while it changes the status and stops the listener.
        /// </summary>
        private static Object _lock = new Object();
        /// <summary>
        /// Set by Start so AddReplacesEx can publish it as $PORT$.
        /// </summary>
        private static int _port = 0;
        /// <summary>
        /// Session Guid: a new one for each Start and Guid.Empty after Stop; it is stamped on every
        /// accepted client and served to pages as $LIFE$.
        /// </summary>
        private static Guid _lifecode = Guid.Empty;

        //wait for connected
        public static ManualResetEvent tcpClientConnected = new ManualResetEvent(false);

        public static bool IsGood { get { return _good; } }

        /// <summary>
        /// Open only between a successful listener start and Stop; both Start's loop and the accept
        /// callback stop working once it leaves Open.
        /// </summary>
        private ConnectStatus _status = ConnectStatus.Closed;
        public ConnectStatus Status { get { return _status; } }

        /// <summary>
        /// Sets up a trace log under Config.Local whose file name carries the version, records the
        /// license flag, and creates the one handler that serves as the screen handler and as
        /// _main, which makes every URL, placeholder and websocket decision.
        /// </summary>
        public Server()
        {
            Log = new Logger(Config.Local + "\\" + Restrict.GetVersion() + "_trace.log");
            // Both checks must pass for _good to turn true; when Online is not ready the license
            // is not consulted and the flag keeps its earlier value.
            if (Online.Ready)
            {
                if (Restrict.IsGoodLicense(Online.plus.Get("license")))
                {
                    _good = true;
                }
            }
            // MainApp is false while the object initializer runs and true from the next line on;
            // _screen and _main hold the same object, so when Stop disposes _screen the handler
            // behind _main is disposed too.
            _screen = new ScreenHandler() { MainApp = false };
            _main = _screen;
            _screen.MainApp = true;
            // StateObject.BUFFER_SIZE is static, so this 512 applies to every StateObject user in
            // the process, and it is set before any client is accepted.
            StateObject.BUFFER_SIZE = 512;
        }

        /// <summary>
        /// Blocks the calling thread for the life of the server. It resets the counters, prepares
        /// each existing handler with MakeSecurity8 and ends any open session through Stop, then
        /// listens on the given address with a backlog of 20. Any exception, such as a malformed
        /// address in IPAddress.Parse or a port in use in TcpListener.Start, ends Start with a log
        /// entry; if it happens before the listener starts, the status stays Closed.
        /// </summary>
        public void Start(string server, int port)
        {
            // Stop clears the log and the handlers, so a Start after Stop makes them again as the
            // constructor does.
            if (Log == null) { Log = new Logger(Config.Local + "\\" + Restrict.GetVersion() + "_trace.log"); }
            if (_main == null) { _screen = new ScreenHandler() { MainApp = true }; _main = _screen; }
            Log.Info("Start Server On Version : " + Restrict.GetVersion());
            ResetCount();
            if(_mouse != null) { _mouse.MakeSecurity8(); }
            if(_keyboard != null) { _keyboard.MakeSecurity8(); }
            if( _gamepad != null) { _gamepad.MakeSecurity8(); }
            if(_screen != null) { _screen.MakeSecurity8(); }

            _port = port;
            // Stop returns at once unless the status is Open, so it only acts when a session is
            // already running.
            this.Stop();
            try
            {
                _server = new TcpListener(System.Net.IPAddress.Parse(server), port);

                // Listening starts before the browser is opened, so the browser's first request
                // waits in the backlog instead of being refused.
                _server.Start(20);
                this._status = ConnectStatus.Open;
                // A fresh Guid for each start marks every client accepted in this session.
                _lifecode = Guid.NewGuid();

                this.OpenHomePage();

                // Each pass clears the event, posts one asynchronous accept and sleeps until
                // DoAcceptTcpClientCallback sets the event; the callback sets it straight after
                // EndAcceptTcpClient, so the next accept is posted while the previous request is
                // still being served on the callback thread.
                while (true)
                {
                    // Stop sets the status to Closed, clears _server and sets the event, which
                    // ends the loop on its next pass.
                    if (_status != ConnectStatus.Open || _server == null) { break; }
                    tcpClientConnected.Reset();
                    Log.Debug("waiting for a new connection");
                    _server.BeginAcceptTcpClient(new AsyncCallback(DoAcceptTcpClientCallback), _server);
                    tcpClientConnected.WaitOne();
                }
            }
            catch (Exception ex)
            {
                // Read once, as a Stop on another thread may clear Log meanwhile.
                Logger log = Log;
                if (log != null) { log.Error("Start failed: " + ex.Message); }
            }
        }
        /// <summary>
        /// Tears down a running session. Each input and screen handler is told that the server
        /// closed and is then disposed, each inside its own try so that one failure does not stop
        /// the rest, and each field is cleared even when that fails. It then closes the browser
        /// home page, clears the session Guid, marks the status Closed and stops the listener under
        /// _lock, and finally clears _main and the log. While the status is Closed it returns at
        /// once, so a second call, or a call before Start, does nothing.
        /// </summary>
        public void Stop()
        {
            if (_status == ConnectStatus.Closed) { return; }
            if(_mouse != null) {
                try{
                    _mouse.OnServerClosed();
                    _mouse.Dispose();
                } 
                catch{
                }
                _mouse = null;
            }
            if(_keyboard != null) {
                try {
                    _keyboard.OnServerClosed();
                    _keyboard.Dispose();
                }
                catch{
                }
                _keyboard = null;
            }
            if(_gamepad != null) {
                try {
                    _gamepad.OnServerClosed();
                    _gamepad.Dispose();
                }
                catch{
                }
                _gamepad = null;
            }
            if(_screen != null) {
                try{
                    _screen.OnServerClosed();
                    _screen.Dispose();
                }
                catch{
                }
                _screen = null;
            }

            Browsers.CloseHomepage();

            _lifecode = Guid.Empty;

            lock (_lock)
            {
                this._status = ConnectStatus.Closed;
                if (_server != null) { 
                    try{
                        _server.Stop();
                    }catch{
                    }
                    _server = null; 
                }
                // Wakes Start's loop, which waits for an accept that now never comes.
                tcpClientConnected.Set();
            }
            _main = null;

            Log.Info("Stop Server");
            Log = null;
        }


        /// <summary>
        /// Serves one accepted client. Websocket URLs are handed to _main and kept open; known
        /// page, script and icon URLs are answered from embedded resources. Any other URL, and any
        /// exception while serving, ends in a 403 reply carrying the HTML-encoded exception
        /// message.
        /// </summary>
        public void DoAcceptTcpClientCallback(IAsyncResult ar)
        {
            // A callback that arrives after Stop, or once _main is cleared, does nothing.
            if (_status != ConnectStatus.Open || _server == null || _main == null) { return; }

            // Completes the accept posted by Start; the listener comes from AsyncState, the same
            // object Start passed to BeginAcceptTcpClient.
            TcpClient client = ((TcpListener)ar.AsyncState).EndAcceptTcpClient(ar);
            Log.Debug("client connected completed");
            // Wakes Start's loop at once, so the next accept is posted while this client is still
            // being served.
            tcpClientConnected.Set();

            string localurl = "";

            try
            {
                ClientPoint cp = new ClientPoint(client);
                //use life code to avoid build the new when the server is reset
                cp.Life = _lifecode;
                // LoadHeader fills Header and Paramter; the request path is read from the
                // AccessURL entry, and a request without that entry is closed with no reply.
                cp.LoadHeader();
                if (!cp.Header.ContainsKey("AccessURL")) { client.Close(); return; }
                string url = cp.Header["AccessURL"];
                Log.Debug("url:" + url);
                // Checked again because Stop may clear _main while the header is being read.
                if (_main == null) { client.Close(); return; }

                // A websocket request becomes a live connection owned by _main and is not answered
                // here.
                if (_main.IsWebSocketURL(url, cp.Paramter))
                {
                    _main.Add(cp);
                    return;
                }

                ///
                /// common http visit process
                /// if           url is a html file
                ///              url is a script file
                ///              url is a css file
                ///              url is jquery or other requrest.js
                ///              url is one image file
                if (Defines.IsGoodURL(url) || _main.IsGoodURL(url, cp.Paramter))
                {
#region LOAD_HTML
                    //URL 是html
                    localurl = Defines.GetHTMLByURL(url);
                    // An empty name from the Defines table means it does not map this URL, so
                    // _main's table is tried next.
                    if (String.IsNullOrEmpty(localurl)) { localurl = _main.GetHTMLByURL(url); }
                    // Icons are sent as binary resources looked up by the lower-cased file name of
                    // the URL, so /Favicon.ICO looks up favicon.ico; when the type or the resource
                    // is not found, nothing is written.
                    if (localurl.EndsWith(".ico"))
                    {
                        string shortname = Path.GetFileName(url.ToLower());
                        Type type = HttpResource.GetObjectType(shortname);
                        if (type != null)
                        {
                            //load file from exe
                            Object icondata = Properties.Resources.ResourceManager.GetObject(shortname);
                            if (icondata != null)
                            {
                                //write file back to client
                                HttpResource.TransferFile(client, icondata, type);
                            }
                        }
                    }
                    else
                    {
                        // The server and _main both fill this one dictionary with Dictionary.Add,
                        // so a key added by both throws ArgumentException and the request ends in
                        // the 403 reply.
                        Dictionary<string, string> replace = new Dictionary<string, string>();
                        AddReplacesEx(replace, url);
                        _main.AddReplacesEx(replace, url);

                        //1、load html from resource file
                        string localtext = Properties.Resources.ResourceManager.GetString(localurl);
                        // The text resource is looked up by its mapped resource name rather than
                        // by the URL path, and it is handed over together with the placeholder
                        // values in replace.
                        HttpResource.TransferWithReplace(client, localurl, replace, localtext);
                    }
#endregion //    LOAD_HTML
                }
                else if (HttpResource.InHttpList(url))
                {
#region LOAD_RECOURCE
                    localurl = url.Replace("/", "\\");
                    // Only the lower-cased file name of the URL is used, so /img/Logo.png and
                    // /logo.png both load the resource logo.png; a null type from
                    // HttpResource.GetObjectType or a missing resource sends nothing.
                    string shortname = Path.GetFileName(url.ToLower());
                    Type type = HttpResource.GetObjectType(shortname);
                    if (type != null)
                    {
                        //load file from exe
                        Object icondata = Properties.Resources.ResourceManager.GetObject(shortname);
                        if (icondata != null)
                        {
                            //write file back to client
                            HttpResource.TransferFile(client, icondata, type);
                        }
                    }
#endregion //LOAD_RECOURCE
                }
                else
                {
                    // The catch below turns an unknown URL into the 403 reply, with the URL in the
                    // message.
                    throw new Exception("not support this type" + url);
                }
            }
            catch (Exception ex)
            {
                // After Stop the client is closed with no reply; otherwise the error is logged and
                // the 403 page written, and any failure while doing so is swallowed, so no
                // exception from this block leaves the callback.
                if (_main == null) { client.Close(); return; }
                try {
                    Log.Error(ex.Message);
                    this.Err403(client, ex.Message);
                }
                catch{ 
                }
            }
        }

        /// <summary>
        /// Encodes the message so that characters such as &lt; in a URL show as text on the error
        /// page, then lets TransferFile write the 403 response.
        /// </summary>
        public void Err403(TcpClient client, string msg)
        {
            TransferFile tf = new TransferFile();
            tf.Error403(client, System.Net.WebUtility.HtmlEncode(msg));
        }
        /// <summary>
        /// Builds the 404 page from the ERR404 template with the encoded message in place of
        /// $MESSAGE$ and sends it as HTML.
        /// </summary>
        public void Err404(TcpClient client, string msg)
        {
            TransferFile tf = new TransferFile();
            tf.TransferHTML(client, ERR404.Replace("$MESSAGE$", System.Net.WebUtility.HtmlEncode(msg)));
        }

        /// <summary>
        /// Asks Browsers to open the /home path; Start calls this once the listener is running.
        /// </summary>
        public void OpenHomePage()
        {
            Browsers.OpenHomePage("/home");
        }

        /// <summary>
        /// Adds the placeholder values for one response. The session values (host IP, port, session
        /// Guid, version and security query) and the plus texts are added for every URL, and a
        /// resolution note is appended for large screens. An else-if chain on the URL suffix then
        /// adds the style blocks or the connection list for at most one script or page. Keys go in
        /// with Dictionary.Add, so calling this twice on one dictionary throws ArgumentException;
        /// it needs _main to be set, and it always returns true.
        /// </summary>
        public bool AddReplacesEx(Dictionary<string, string> replace, string url)
        {
            // $PORT$ is the port given to Start, and $LIFE$ is the current session Guid in its
            // default hyphenated form.
            replace.Add("$HOST$", Host.IP);
            replace.Add("$PORT$", _port + "");
            replace.Add("$LIFE$", _lifecode.ToString());
            replace.Add("$VERSION$", _main.GetVersion());

            // With Config.Security on, pages get the query text ?su= followed by _main's
            // SecurityKey; with it off, the token is replaced by an empty string.
            if (Config.Security)
            {
                replace.Add("$SECURITYUP$", "?su=" + _main.SecurityKey);
            }
            else
            {
                replace.Add("$SECURITYUP$", "");
            }
            
            // The three plus tokens are added in both branches, with empty values when Online is
            // not ready, so they are replaced either way.
            if(Online.Ready)
            {
                replace.Add("$PLUSHTML_MOBILE$", Online.plus.Get("plushtml_mobile"));
                replace.Add("$PLUSHTML_PC$", Online.plus.Get("plushtml_pc"));
                replace.Add("$PLUSINFO$", Online.plus.Get("plusinfo"));
            }
            else
            {
                replace.Add("$PLUSHTML_MOBILE$", "");
                replace.Add("$PLUSHTML_PC$", "");
                replace.Add("$PLUSINFO$", "");
            }

            if(_screen != null)
            {
                // The note is added when either side exceeds 2048: a 2560x1440 screen appends
                // <br>slow down as 2560x1440 to the PC plus text, while a 2048x2048 screen adds
                // nothing.
                if (((ScreenHandler)_screen).Width > 2048 || ((ScreenHandler)_screen).Height > 2048)
                {
                    if (replace.ContainsKey("$PLUSHTML_PC$"))
                    {
                        replace["$PLUSHTML_PC$"] = replace["$PLUSHTML_PC$"] + "<br>slow down as " + ((ScreenHandler)_screen).Width.ToString() + "x" + ((ScreenHandler)_screen).Height.ToString();
                    }
                    else
                    {
                        replace.Add("$PLUSHTML_PC$", "slow down as " + ((ScreenHandler)_screen).Width.ToString() + "x" + ((ScreenHandler)_screen).Height.ToString());
                    }
                }
            }

            // Only the first matching suffix adds its set, so the order of the branches matters if
            // one listed URL ends with another.
            if (url.EndsWith(Defines.GetURL(Defines.BTN_MENU_JS)))
            {
                // The menu script receives the literal text false for $APPSETTING$.
                replace.Add("$APPSETTING$", "false");
            }
            else if (url.EndsWith(Defines.GetURL(Defines.BTN_BTN_JS)))
            {
                // Each style value is a fragment of a JavaScript object literal. Its properties
                // are separated by CRLF and end in a trailing comma, so the template can go on
                // with more properties, and its colors are bare names such as ENABLED_BORDER_COLOR
                // that the script itself must define.
                replace.Add("$MenuButtonEnabledStyle$",
                            "  name: 'menubuttonenabledstyle',\r\n" +
                            "                enabled: true,\r\n" +
                            "                border: 0,\r\n" +
                            "                bordercolor: ENABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: ENABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: ENABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity: 0.5,\r\n" +
                            "                width: 250,\r\n" +
                            "                height: 60,\r\n" +
                            "                cornerradius: 1,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: ENABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon: false,\r\n" +
                            "                iconw: 0,\r\n" +
                            "                iconh: 0,");
                // Same shape as the enabled menu style, with enabled false and the DISABLED_ color
                // names.
                replace.Add("$MenuButtonDisabledStyle$",
                            "  name: 'menubuttondisabledstyle',\r\n" +
                            "                enabled: false,\r\n" +
                            "                border: 0,\r\n" +
                            "                bordercolor: DISABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: DISABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: DISABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity: 0.5,\r\n" +
                            "                width: 250,\r\n" +
                            "                height: 60,\r\n" +
                            "                cornerradius: 1,\r\n" +
                            "                fntcolor: DISABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: DISABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon: false,\r\n" +
                            "                iconw: 0,\r\n" +
                            "                iconh: 0,");
                // The icon variants differ from the plain menu styles only in icon true and a 32
                // by 32 icon size.
                replace.Add("$IconMenuButtonEnabledStyle$",
                            "  name: 'iconmenubuttonenabledstyle',\r\n" +
                            "                enabled: true,\r\n" +
                            "                border: 0,\r\n" +
                            "                bordercolor: ENABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: ENABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: ENABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity: 0.5,\r\n" +
                            "                width: 250,\r\n" +
                            "                height: 60,\r\n" +
                            "                cornerradius: 1,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: ENABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon: true,\r\n" +
                            "                iconw: 32,\r\n" +
                            "                iconh: 32,");
                replace.Add("$IconMenuButtonDisabledStyle$",
                            "  name: 'iconmenubuttondisabledstyle',\r\n" +
                            "                enabled: false,\r\n" +
                            "                border: 0,\r\n" +
                            "                bordercolor: DISABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: DISABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: DISABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity: 0.5,\r\n" +
                            "                width: 250,\r\n" +
                            "                height: 60,\r\n" +
                            "                cornerradius: 1,\r\n" +
                            "                fntcolor: DISABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: DISABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon: true,\r\n" +
                            "                iconw: 32,\r\n" +
                            "                iconh: 32,");
                // Regular buttons are 100 by 30 with corner radius 5 and font size 17, smaller
                // than the 250 by 60 menu buttons; the //2 after border ends up as a JavaScript
                // line comment in the emitted script, so border stays 0.
                replace.Add("$ButtonEnabledStyle$", 
                            "  name: 'buttonenabledstyle',\r\n" +
                            "                enabled:true,\r\n" +
                            "                border:0,//2,\r\n" +
                            "                bordercolor:ENABLED_BORDER_COLOR,\r\n" +
                            "                btncolor:ENABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor:ENABLED_BUTTON_COLOR_MOVEON ,\r\n" +
                            "                opacity:0.5,\r\n"+
                            "                width:100,\r\n" +
                            "                height:30,\r\n" +
                            "                cornerradius:5,\r\n" +
                            "                fntcolor:ENABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor:ENABLED_FONT_COLOR_MOVEON ,\r\n" +
                            "                fntsize: 17,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon:false,\r\n" +
                            "                iconw: 0,\r\n" +
                            "                iconh: 0,");
                // Unlike the enabled button style, the disabled one has a border of 2.
                replace.Add("$ButtonDisabledStyle$",
                            "  name: 'buttondisabledstyle',\r\n" +
                            "                enabled:false,\r\n"+
                            "                border:2,\r\n" +
                            "                bordercolor:DISABLED_BORDER_COLOR,\r\n" +
                            "                btncolor:DISABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor:DISABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity:0.5,\r\n"+
                            "                width:100,\r\n" +
                            "                height:30,\r\n" +
                            "                cornerradius:5,\r\n" +
                            "                fntcolor:DISABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor:DISABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 17,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon:false,\r\n" +
                            "                iconw: 0,\r\n" +
                            "                iconh: 0,");
                // Icon buttons are 45 high, with border 1 and font size 15, and carry a 32 by 32
                // icon.
                replace.Add("$IconButtonEnabledStyle$",
                            "  name: 'iconbuttonenabledstyle',\r\n" +
                            "                enabled:true,\r\n" +
                            "                border:1,\r\n" +
                            "                bordercolor: ENABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: ENABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: ENABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity:0.5,\r\n" +
                            "                width:100,\r\n" +
                            "                height:45,\r\n" +
                            "                cornerradius:5,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: ENABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 15,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon:true,\r\n" +
                            "                iconw:32,\r\n" +
                            "                iconh:32,");
                replace.Add("$IconButtonDisabledStyle$",
                            "  name: 'iconbuttondisabledstyle',\r\n" +
                            "                enabled:false,\r\n" +
                            "                border:1,\r\n" +
                            "                bordercolor: DISABLED_BORDER_COLOR,\r\n" +
                            "                btncolor: DISABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: DISABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                opacity:0.5,\r\n" +
                            "                width:100,\r\n" +
                            "                height:45,\r\n" +
                            "                cornerradius:5,\r\n" +
                            "                fntcolor: DISABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: DISABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 15,\r\n" +
                            "                xbtn: false,\r\n" +
                            "                longpress:0,\r\n" +
                            "                icon:true,\r\n" +
                            "                iconw:32,\r\n" +
                            "                iconh:32,");
                // The option set style adds a panel color and an optionsfntsize of 15 alongside
                // fntsize 18.
                replace.Add("$OptionSetButtonStyle$",
                            "  name: 'optionsetbuttontype',\r\n" +
                            "                panelcolor: PANEL_COLOR,\r\n" +
                            "                width: 250,\r\n" +
                            "                height: 60,\r\n" +
                            "                opacity:0.5,\r\n" +
                            "                btncolor: ENABLED_BUTTON_COLOR,\r\n" +
                            "                btnpressedcolor: ENABLED_BUTTON_COLOR_MOVEON,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntpressedcolor: ENABLED_FONT_COLOR_MOVEON,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                optionsfntsize:15,");
            }
            else if (url.EndsWith(Defines.GetURL(Defines.MSG_BOX_JS)))
            {
                // Both message styles set the panel, shadow and title look; the image message has
                // a 0 by 0 icon size and txtlen 100, while the text message has a 32 by 32 icon
                // and txtlen 200.
                replace.Add("$ImageMessageStyle$",
                            "  name: 'imagemessagestyle',\r\n" +
                            "                panelcolor: PANEL_COLOR,\r\n" +
                            "                panelshadow:5,\r\n" +
                            "                panelshadowcolor: SHADOW_COLOR,\r\n" +
                            "                titlecolor: TITLE_COLOR,\r\n" +
                            "                titletxtcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                titlefnt: 17,\r\n" +
                            "                titleheight: 40,\r\n" +
                            "                iconw: 0,\r\n" +
                            "                iconh: 0,\r\n" +
                            "                messagetxtcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                messagefnt: 20,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                txtlen: 100,");
                replace.Add("$TextMessageStyle$",
                            "  name: 'textmessagestyle',\r\n" +
                            "                panelcolor: PANEL_COLOR,\r\n" +
                            "                panelshadow: 5,\r\n" +
                            "                panelshadowcolor: SHADOW_COLOR,\r\n" +
                            "                titlecolor: TITLE_COLOR,\r\n" +
                            "                titletxtcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                titlefnt: 17,\r\n" +
                            "                titleheight: 40,\r\n" +
                            "                messagetxtcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                messagefnt: 20,\r\n" +
                            "                iconw: 32,\r\n" +
                            "                iconh: 32,\r\n" +
                            "                fntcolor: ENABLED_FONT_COLOR,\r\n" +
                            "                fntsize: 18,\r\n" +
                            "                txtlen: 200,");
            }
            else if (url.EndsWith(Defines.GetURL(Defines.COM_WS_JS)))
            {
                ///
                /// for websocket.js hot fix
                /// 
            }
            else if (url.EndsWith(Defines.GetURL(Defines.HOME_CONNECTIONS)))
            {
                // The connections page receives _main's text description of its current clients.
                replace.Add("$CONNECTION_CLIENT1$", _main.ClientsToString());
            }
            return true;
        }


        //
        // LINK EVENT
        // for html action

        public void OpenHelp()
        {
            // Passes the help action to Actions.Call with the current _main, which is null after
            // Stop.
            Actions.Call(Actions.Action.ACT_PCHELP, this._main, null, "");
        }
        /// <summary>
        /// Passes the connections action to Actions.Call in the same way.
        /// </summary>
        public void OpenConnections()
        {
            Actions.Call(Actions.Action.ACT_PCCONNECTIONS, this._main, null, "");
        }
    }

}
