/*
 * Drives the running server over real TCP sockets, using the handshake and frame helpers of
 * ServerTest. A phone socket needs the session key scraped from the home page. It first receives a
 * "#SCF#:::" text frame holding the host screen size. It then gets no images until it sends its
 * own size, after which JPEG binary frames follow. Other tests cover a wrong key, the connections
 * page, stopping and restarting the server, and reading frames that arrive split, joined or with
 * an extended length.
 */
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Solrofen.Tests
{
    public class WebSocketTests : ServerTest
    {
        private static string Text(TcpClient client)
        {
            byte[] payload;
            // Opcode 1 is a text frame; any other opcode fails the test before decoding.
            Assert.Equal(1, ReadFrame(client, out payload));
            return System.Text.Encoding.UTF8.GetString(payload);
        }

        private static void AssertJpegFrame(TcpClient client)
        {
            byte[] payload;
            Assert.Equal(2, ReadFrame(client, out payload));
            // Bytes FF D8 are the JPEG start-of-image marker.
            Assert.Equal(new byte[] { 0xFF, 0xD8 }, new[] { payload[0], payload[1] });
        }

        [Fact]
        public void PhoneGetsTheHostSizeThenJpegFramesOnceItSentItsSize()
        {
            string reply;
            using (TcpClient phone = OpenWebSocket("/v/mbws?su=" + Key(), out reply))
            {
                Assert.StartsWith("HTTP/1.1 101 Switching Protocols\r\n", reply);
                // The accept value is the one the handshake must derive from the fixed key that
                // OpenWebSocket sends.
                Assert.Contains("Sec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=\r\n", reply);
                System.Drawing.Rectangle screen = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
                Assert.Equal("#SCF#:::{W:" + screen.Width + ",H:" + screen.Height + "}", Text(phone));

                Thread.Sleep(700);
                // After 700 ms nothing more has arrived, so images wait for the phone's size.
                Assert.Equal(0, phone.Available);

                byte[] size = Frame(1, "#SCF#:::W:400,H:300");
                phone.GetStream().Write(size, 0, size.Length);
                AssertJpegFrame(phone);
            }
        }

        [Fact]
        public void PcPageAndASecondPhoneGetAnEmptyConfig()
        {
            // Both phones share one key; only the first is sent the screen size.
            string key = Key(), reply;
            using (TcpClient phone = OpenWebSocket("/v/mbws?su=" + key, out reply))
            using (TcpClient second = OpenWebSocket("/v/mbws?su=" + key, out reply))
            using (TcpClient pc = OpenWebSocket("/v/pcws", out reply))
            {
                Assert.StartsWith("#SCF#:::{", Text(phone));
                // A second phone and the PC page get the bare prefix with no size.
                Assert.Equal("#SCF#:::", Text(second));
                Assert.Equal("#SCF#:::", Text(pc));
            }
        }

        [Fact]
        public void PhoneSocketWithAWrongKeyGets403AndNoHandshake()
        {
            string reply;
            using (OpenWebSocket("/v/mbws?su=wrongkey", out reply)) { }

            Assert.StartsWith("HTTP/1.1 403 Forbidden\r\n", reply);
        }

        [Fact]
        public void ConnectionsPageListsTheOpenClientsOnly()
        {
            string reply;
            using (TcpClient pc = OpenWebSocket("/v/pcws", out reply))
            {
                // Kept out of a using block so it can be closed while the PC socket stays open.
                TcpClient phone = OpenWebSocket("/v/mbws?su=" + Key(), out reply);
                Text(pc);
                Text(phone);
                // Clients are numbered in the order they connected.
                Assert.Matches("<p>1 Monitor0 127\\.0\\.0\\.1:\\d+<br>2 Player1 127\\.0\\.0\\.1:\\d+</p>", Get("/connections"));

                phone.Close();
                // Removal happens asynchronously, so this polls for up to 50 × 50 ms = 2.5 s.
                for (int i = 0; i < 50 && Get("/connections").Contains("Player1"); i++) { Thread.Sleep(50); }
                Assert.Matches("<p>1 Monitor0 127\\.0\\.0\\.1:\\d+</p>", Get("/connections"));
            }
        }

        [Fact]
        public void StoppingTheServerClosesTheSocketsEndsStartAndItStartsAgain()
        {
            string reply;
            using (TcpClient pc = OpenWebSocket("/v/pcws", out reply))
            {
                byte[] payload;
                Text(pc);
                server.Stop();

                // Stop sends a close frame (opcode 8) before the connection ends.
                Assert.Equal(8, ReadFrame(pc, out payload));
                Assert.Equal(-1, ReadFrame(pc, out payload));
            }
            // Start returns on its thread once the server stops.
            Assert.True(running.Join(5000));

            // The restarted server is stopped again by Dispose.
            StartServer();
            Assert.Matches("/v/screen\\?su=[A-Za-z0-9]{8}\"", Get("/home"));
        }

        [Fact]
        public void FramesAreReadWhetherSplitJoinedOrLong()
        {
            string key = Key(), reply;
            using (TcpClient phone = OpenWebSocket("/v/mbws?su=" + key, out reply))
            {
                Text(phone);
                byte[] size = Frame(1, "#SCF#:::W:400,H:300");
                // Only 3 bytes are sent first, so the server must wait for the rest of the header.
                phone.GetStream().Write(size, 0, 3);
                Thread.Sleep(300);
                phone.GetStream().Write(size, 3, size.Length - 3);
                AssertJpegFrame(phone);
            }
            using (TcpClient phone = OpenWebSocket("/v/mbws?su=" + key, out reply))
            {
                Text(phone);
                // Three frames go out in one write: an empty one, an unrelated "hello", and the
                // size padded with 200 spaces. The padding makes the payload 19 + 200 = 219 bytes,
                // so Frame uses the 16-bit extended length.
                byte[] both = Frame(1, "").Concat(Frame(1, "hello")).Concat(Frame(1, "#SCF#:::W:400,H:300" + new string(' ', 200))).ToArray();
                phone.GetStream().Write(both, 0, both.Length);
                AssertJpegFrame(phone);

                byte[] payload, close = Frame(8, "");
                phone.GetStream().Write(close, 0, close.Length);
                int opcode;
                // Image frames already in flight are skipped until the server's close reply
                // arrives.
                while ((opcode = ReadFrame(phone, out payload)) == 2) { }
                Assert.Equal(8, opcode);
                Assert.Equal(-1, ReadFrame(phone, out payload));
            }
        }
    }
}
