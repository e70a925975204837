/*
 * One browser connection. LoadHeader reads its HTTP request; when its handler starts it as a
 * websocket, it answers the handshake, then reads frames with StateObject buffers until a close
 * frame or a lost socket. Text frames go to OnMessage; Send writes text, binary or JPEG frames.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Solrofen.Utils
{
    public class ClientPoint
    {
        private const string WS_GUID = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private const byte OP_TEXT = 0x1;
        private const byte OP_BINARY = 0x2;
        private const byte OP_CLOSE = 0x8;

        private TcpClient _client;
        private string _remote;
        private readonly Object _sendLock = new Object();
        // Received bytes that do not make a whole frame yet.
        private byte[] _pending = new byte[0];
        private int _closed = 0;

        public Guid Life = Guid.Empty;
        /// <summary>
        /// AccessURL is the request path without its query; the other entries are the header
        /// lines by name, any case.
        /// </summary>
        public Dictionary<string, string> Header = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// The decoded name and value pairs of the query.
        /// </summary>
        public Dictionary<string, string> Paramter = new Dictionary<string, string>();
        public Handler Parent = null;
        public PlayerType Player = PlayerType.Unknow;
        public bool WSReady = false;
        public int Number = 0;

        public ClientPoint(TcpClient client)
        {
            _client = client;
            _remote = client.Client.RemoteEndPoint.ToString();
        }

        /// <summary>
        /// Takes over the other's socket, request and life.
        /// </summary>
        public ClientPoint(ClientPoint client)
        {
            _client = client._client;
            _remote = client._remote;
            Header = client.Header;
            Paramter = client.Paramter;
            Life = client.Life;
        }

        /// <summary>
        /// Reads the request up to its blank line, no further.
        /// </summary>
        public void LoadHeader()
        {
            NetworkStream stream = _client.GetStream();
            string[] request = ReadLine(stream).Split(' ');
            if (request.Length >= 2)
            {
                string[] target = request[1].Split(new char[] { '?' }, 2);
                Header["AccessURL"] = target[0];
                if (target.Length == 2)
                {
                    foreach (string pair in target[1].Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        string[] kv = pair.Split(new char[] { '=' }, 2);
                        Paramter[WebUtility.UrlDecode(kv[0])] = kv.Length == 2 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
                    }
                }
            }
            string line;
            while ((line = ReadLine(stream)) != string.Empty)
            {
                int colon = line.IndexOf(':');
                if (colon > 0) { Header[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim(); }
            }
        }

        private static string ReadLine(Stream stream)
        {
            StringBuilder sb = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) != -1 && b != '\n') { sb.Append((char)b); }
            return sb.ToString().TrimEnd('\r');
        }

        /// <summary>
        /// Answers the websocket handshake, then reads frames until the connection ends.
        /// </summary>
        public void Start()
        {
            try
            {
                string accept;
                using (SHA1 sha1 = SHA1.Create())
                {
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(Header["Sec-WebSocket-Key"] + WS_GUID)));
                }
                byte[] reply = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                lock (_sendLock) { _client.GetStream().Write(reply, 0, reply.Length); }
                OnClientConnected();
                StateObject state = new StateObject();
                state.workSocket = _client.Client;
                state.workSocket.BeginReceive(state.buffer, 0, StateObject.BUFFER_SIZE, SocketFlags.None, ReadCallback, state);
            }
            catch
            {
                OnClientDisconnected();
            }
        }

        private void ReadCallback(IAsyncResult ar)
        {
            StateObject state = (StateObject)ar.AsyncState;
            try
            {
                int read = state.workSocket.EndReceive(ar);
                if (read > 0)
                {
                    byte[] data = new byte[_pending.Length + read];
                    Buffer.BlockCopy(_pending, 0, data, 0, _pending.Length);
                    Buffer.BlockCopy(state.buffer, 0, data, _pending.Length, read);
                    _pending = data;
                    if (ReadFrames())
                    {
                        state.workSocket.BeginReceive(state.buffer, 0, StateObject.BUFFER_SIZE, SocketFlags.None, ReadCallback, state);
                        return;
                    }
                }
            }
            catch
            {
            }
            OnClientDisconnected();
        }

        /// <summary>
        /// Handles every whole frame in _pending and keeps the rest; false after a close frame.
        /// </summary>
        private bool ReadFrames()
        {
            while (_pending.Length >= 2)
            {
                int opcode = _pending[0] & 0x0F;
                bool masked = (_pending[1] & 0x80) != 0;
                long length = _pending[1] & 0x7F;
                int pos = 2;
                if (length == 126)
                {
                    if (_pending.Length < 4) { return true; }
                    length = (_pending[2] << 8) | _pending[3];
                    pos = 4;
                }
                else if (length == 127)
                {
                    if (_pending.Length < 10) { return true; }
                    length = 0;
                    for (int i = 2; i < 10; i++) { length = (length << 8) | _pending[i]; }
                    pos = 10;
                }
                if (masked) { pos += 4; }
                if (_pending.Length < pos + length) { return true; }

                byte[] payload = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    payload[i] = masked ? (byte)(_pending[pos + i] ^ _pending[pos - 4 + i % 4]) : _pending[pos + i];
                }
                byte[] rest = new byte[_pending.Length - pos - length];
                Buffer.BlockCopy(_pending, (int)(pos + length), rest, 0, rest.Length);
                _pending = rest;

                if (opcode == OP_CLOSE) { return false; }
                if (opcode == OP_TEXT) { OnMessage(Encoding.UTF8.GetString(payload)); }
            }
            return true;
        }

        private void SendFrame(byte opcode, byte[] data)
        {
            if (!WSReady) { return; }
            MemoryStream frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            if (data.Length < 126)
            {
                frame.WriteByte((byte)data.Length);
            }
            else if (data.Length <= 0xFFFF)
            {
                frame.WriteByte(126);
                frame.WriteByte((byte)(data.Length >> 8));
                frame.WriteByte((byte)data.Length);
            }
            else
            {
                frame.WriteByte(127);
                for (int i = 7; i >= 0; i--) { frame.WriteByte((byte)((long)data.Length >> (8 * i))); }
            }
            frame.Write(data, 0, data.Length);
            try
            {
                lock (_sendLock) { _client.GetStream().Write(frame.GetBuffer(), 0, (int)frame.Length); }
            }
            catch
            {
                // The read loop sees the lost socket too and disconnects the client.
                Close();
            }
        }

        public virtual void Send(string message, PlayerType type = PlayerType.Unknow)
        {
            SendFrame(OP_TEXT, Encoding.UTF8.GetBytes(message));
        }
        public virtual void Send(byte[] data, PlayerType type = PlayerType.Unknow)
        {
            SendFrame(OP_BINARY, data);
        }
        /// <summary>
        /// Sends the image as a JPEG in a binary frame.
        /// </summary>
        public virtual void Send(Bitmap img, PlayerType type = PlayerType.Unknow)
        {
            MemoryStream ms = new MemoryStream();
            img.Save(ms, ImageFormat.Jpeg);
            Send(ms.ToArray(), type);
        }

        public virtual void OnMessage(string message)
        {
        }

        public virtual void OnClientConnected()
        {
            FetchKeyConfigs();
        }

        public virtual void FetchKeyConfigs()
        {
        }

        /// <summary>
        /// Runs once, when the connection has ended: closes it and leaves the handler.
        /// </summary>
        public virtual void OnClientDisconnected()
        {
            Close();
            if (Parent != null) { Parent.Remove(this); }
        }

        /// <summary>
        /// Sends a close frame and closes the socket; a second call does nothing.
        /// </summary>
        public void Close()
        {
            if (Interlocked.Exchange(ref _closed, 1) == 1) { return; }
            SendFrame(OP_CLOSE, new byte[0]);
            _client.Close();
        }

        public override string ToString()
        {
            return Number + " " + Player + " " + _remote;
        }
    }
}
