/*
 * Websocket client of the screen view that learns the viewer's size from #SCF# messages and holds
 * back bitmap frames until both width and height are non-zero. When asked for key configs, it
 * answers the first player with the host screen size read from its parent ScreenHandler and every
 * other role with an empty #SCF# message. Text and byte messages pass straight through to the base
 * class.
 */
using System;
using System.Drawing;
using System.Net.Sockets;
using Solrofen.Utils;


namespace Solrofen.Screen
{
    class ScreenClientPoint : ClientPoint
    {
        /// <summary>
        /// The viewer size is zero until an #SCF# message sets it, and while either side is zero no
        /// image frame is sent.
        /// </summary>
        private int _width = 0;
        private int _height = 0;

        /// <summary>
        /// Both constructors mark the connection ready for websocket use straight away.
        /// </summary>
        public ScreenClientPoint(TcpClient client) : base(client)
        {
            WSReady = true;
        }
        public ScreenClientPoint(ClientPoint client) : base(client)
        {
            WSReady = true;
        }

        /// <summary>
        /// A message that is empty or made only of separators has no parts and matches no case.
        /// For #SCF# with two parts, the second part is split on
        /// SplitLetter.COMMA and must give W:&lt;n&gt; and H:&lt;n&gt;; a wrong prefix, or a value
        /// that int.Parse rejects, leaves that side unchanged. Every message, #SCF# included, still
        /// reaches the base class.
        /// </summary>
        public override void OnMessage(string message)
        {
            string[] mm = message.Split(WebsocketKeys.KEY_SPLIT, StringSplitOptions.RemoveEmptyEntries);
            switch (mm.Length > 0 ? mm[0] : string.Empty)
            {
                case "#SCF#":
                    if (mm.Length == 2)
                    {
                        string[] xy = mm[1].Split(SplitLetter.COMMA, StringSplitOptions.RemoveEmptyEntries);
                        if (xy.Length == 2)
                        {
                            if (xy[0].StartsWith("W:"))
                            {
                                try { _width = int.Parse(xy[0].Replace("W:", "")); }
                                catch { }
                            }
                            if (xy[1].StartsWith("H:"))
                            {
                                try { _height = int.Parse(xy[1].Replace("H:", "")); }
                                catch { }
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            base.OnMessage(message);
        }

        public override void Send(Bitmap img, PlayerType type = PlayerType.Unknow)
        {
            // Only a zero blocks a frame, so any other parsed value, a negative one included, lets
            // frames through.
            if (_width == 0 || _height == 0) { return; }
            base.Send(img, type);
        }
        public override void Send(string message, PlayerType type = PlayerType.Unknow)
        {
            base.Send(message, type);
        }
        public override void Send(byte[] data, PlayerType type = PlayerType.Unknow)
        {
            base.Send(data, type);
        }


        public override void OnClientConnected()
        {
            base.OnClientConnected();
        }
        public override void OnClientDisconnected()
        {
            base.OnClientDisconnected();
        }
        /// <summary>
        /// With a 1920x1080 host, the first player is sent #SCF#::: followed by {W:1920,H:1080}.
        /// </summary>
        public override void FetchKeyConfigs()
        {
            if (Player == PlayerType.Player1)
            {
                //send config message
                Send("#SCF#:::" + GetConfig(), PlayerType.Self);
            }
            else if (Player == PlayerType.Monitor0)
            {
                // monitor, no button config
                Send("#SCF#:::", PlayerType.Self);
            }
            else
            {
                Send("#SCF#:::", PlayerType.Self);
            }
        }

        /// <summary>
        /// Parent must be a ScreenHandler, or the cast throws InvalidCastException.
        /// </summary>
        private string GetConfig()
        {
            return "{" + String.Format("W:{0},H:{1}", ((ScreenHandler)Parent).Width, ((ScreenHandler)Parent).Height) + "}";
        }
    }
}
