using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Solrofen.Utils;
using Solrofen.Utils.Types;
using Solrofen.WebServer;
using Xunit;

// The server keeps its listener and session in static fields: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solrofen.Tests
{
    /// <summary>
    /// Runs the program's Server on Host.IP and Config.Port (tests/App.config) for each test, as
    /// the main window does, and stops it afterwards.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        protected readonly Server server = new Server();
        protected Thread running;

        protected ServerTest()
        {
            StartServer();
        }

        protected void StartServer()
        {
            running = new Thread(() => server.Start(Host.IP, Config.Port)) { IsBackground = true };
            running.Start();
            for (int i = 0; i < 100 && server.Status != ConnectStatus.Open; i++) { Thread.Sleep(50); }
            Assert.Equal(ConnectStatus.Open, server.Status);
        }

        public void Dispose()
        {
            server.Stop();
        }

        protected static byte[] GetBytes(string path)
        {
            using (TcpClient client = new TcpClient(Host.IP, Config.Port) { ReceiveTimeout = 5000 })
            {
                Write(client, "GET " + path + " HTTP/1.1\r\nHost: test\r\n\r\n");
                MemoryStream ms = new MemoryStream();
                client.GetStream().CopyTo(ms);
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The whole reply, header and body.
        /// </summary>
        protected static string Get(string path)
        {
            return Encoding.UTF8.GetString(GetBytes(path));
        }

        /// <summary>
        /// The session key, as the home page names it in the phone's address.
        /// </summary>
        protected static string Key()
        {
            return Regex.Match(Get("/home"), "/v/screen\\?su=([A-Za-z0-9]{8})\"").Groups[1].Value;
        }

        protected static void Write(TcpClient client, string text)
        {
            byte[] data = Encoding.UTF8.GetBytes(text);
            client.GetStream().Write(data, 0, data.Length);
        }

        /// <summary>
        /// Asks for a websocket with the sample key of RFC 6455; reply is the server's answer up
        /// to its blank line.
        /// </summary>
        protected static TcpClient OpenWebSocket(string path, out string reply)
        {
            TcpClient client = new TcpClient(Host.IP, Config.Port) { ReceiveTimeout = 5000 };
            Write(client, "GET " + path + " HTTP/1.1\r\nHost: test\r\nUpgrade: websocket\r\nConnection: Upgrade\r\n"
                + "Sec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\nSec-WebSocket-Version: 13\r\n\r\n");
            StringBuilder sb = new StringBuilder();
            int b;
            while (!sb.ToString().EndsWith("\r\n\r\n") && (b = client.GetStream().ReadByte()) != -1) { sb.Append((char)b); }
            reply = sb.ToString();
            return client;
        }

        /// <summary>
        /// A masked client frame, as a browser sends it.
        /// </summary>
        protected static byte[] Frame(int opcode, string text)
        {
            byte[] payload = Encoding.UTF8.GetBytes(text);
            byte[] mask = { 0x12, 0x34, 0x56, 0x78 };
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)(0x80 | opcode));
            if (payload.Length < 126)
            {
                ms.WriteByte((byte)(0x80 | payload.Length));
            }
            else
            {
                ms.WriteByte(0x80 | 126);
                ms.WriteByte((byte)(payload.Length >> 8));
                ms.WriteByte((byte)payload.Length);
            }
            ms.Write(mask, 0, 4);
            for (int i = 0; i < payload.Length; i++) { ms.WriteByte((byte)(payload[i] ^ mask[i % 4])); }
            return ms.ToArray();
        }

        /// <summary>
        /// Reads one server frame and gives its opcode, or -1 when the connection has ended.
        /// </summary>
        protected static int ReadFrame(TcpClient client, out byte[] payload)
        {
            payload = null;
            byte[] head = ReadExactly(client, 2);
            if (head == null) { return -1; }
            long length = head[1] & 0x7F;
            int extra = length == 126 ? 2 : length == 127 ? 8 : 0;
            if (extra > 0)
            {
                byte[] ext = ReadExactly(client, extra);
                length = 0;
                foreach (byte b in ext) { length = (length << 8) | b; }
            }
            payload = ReadExactly(client, (int)length);
            return head[0] & 0x0F;
        }

        private static byte[] ReadExactly(TcpClient client, int count)
        {
            byte[] data = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                try { n = client.GetStream().Read(data, read, count - read); }
                catch (IOException) { return null; }
                if (n <= 0) { return null; }
            }
            return data;
        }
    }
}
