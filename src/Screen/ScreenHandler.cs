/*
 * The screen app: serves the pages of Screen.Defines, guards the phone's page and websocket with
 * the session key, gives each websocket client its role, and while it has clients captures the
 * primary screen a few times a second and sends each of them the frame.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using Solrofen.License;
using Solrofen.Utils;
using Solrofen.WebServer;

namespace Solrofen.Screen
{
    public class ScreenHandler : Handler
    {
        private const int FRAME_INTERVAL = 200;

        private Thread _capture = null;
        private bool _disposed = false;

        public int Width { get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width; } }
        public int Height { get { return System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height; } }

        public override string GetVersion()
        {
            return Defines.APPLIACTION + " " + Restrict.GetVersion();
        }

        public override string GetHelp()
        {
            return Defines.GetURL(Defines.SCREEN_HELP);
        }

        /// <summary>
        /// While Config.Security is on, a URL that IsSecurityUpTarget marks needs su equal to
        /// SecurityKey.
        /// </summary>
        private bool IsAllowed(string url, Dictionary<string, string> paramter)
        {
            if (!Config.Security || !Defines.IsSecurityUpTarget(url)) { return true; }
            return paramter.ContainsKey("su") && paramter["su"] == SecurityKey;
        }

        public override bool IsWebSocketURL(string url, Dictionary<string, string> paramter)
        {
            return IsGoodURL(url, paramter) && Defines.GetHTMLByURL(url) == string.Empty;
        }

        public override bool IsGoodURL(string url, Dictionary<string, string> paramter)
        {
            return Defines.IsGoodURL(url) && IsAllowed(url, paramter);
        }

        public override string GetHTMLByURL(string url)
        {
            return Defines.GetHTMLByURL(url);
        }

        public override bool AddReplacesEx(Dictionary<string, string> replace, string url)
        {
            replace.Add("$WIDTH$", Width.ToString());
            replace.Add("$HEIGHT$", Height.ToString());
            return true;
        }

        /// <summary>
        /// The phone's websocket gets Player1 and the PC's Monitor0 while fewer than MAX_PLAYER /
        /// MAX_MONITER hold that role; any other client is Unknow.
        /// </summary>
        public override void Add(ClientPoint cp)
        {
            ScreenClientPoint scp = new ScreenClientPoint(cp) { Parent = this, Number = WSServer.NextCount() };
            string url = cp.Header["AccessURL"].ToLower();
            lock (_clients)
            {
                if (url == Defines.GetURL(Defines.SCREEN_WEBSOCKET_MOBILE)
                    && _clients.FindAll(c => c.Player == PlayerType.Player1).Count < Defines.MAX_PLAYER)
                {
                    scp.Player = PlayerType.Player1;
                }
                else if (url == Defines.GetURL(Defines.SCREEN_WEBSOCKET_PC)
                    && _clients.FindAll(c => c.Player == PlayerType.Monitor0).Count < Defines.MAX_MONITER)
                {
                    scp.Player = PlayerType.Monitor0;
                }
                _clients.Add(scp);
                if (_capture == null)
                {
                    _capture = new Thread(Capture) { IsBackground = true };
                    _capture.Start();
                }
            }
            scp.Start();
        }

        /// <summary>
        /// Ends when the last client has left or the handler is disposed.
        /// </summary>
        private void Capture()
        {
            while (!_disposed)
            {
                ClientPoint[] clients;
                lock (_clients)
                {
                    if (_clients.Count == 0) { _capture = null; return; }
                    clients = _clients.ToArray();
                }
                try
                {
                    using (Bitmap img = new Bitmap(Width, Height))
                    {
                        using (Graphics g = Graphics.FromImage(img))
                        {
                            g.CopyFromScreen(0, 0, 0, 0, img.Size);
                        }
                        foreach (ClientPoint cp in clients) { cp.Send(img, PlayerType.Self); }
                    }
                }
                catch
                {
                    // No screen to capture this time; the clients wait for the next frame.
                }
                Thread.Sleep(FRAME_INTERVAL);
            }
        }

        public override void Dispose()
        {
            _disposed = true;
        }
    }
}
