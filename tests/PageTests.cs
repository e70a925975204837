/*
 * Checks the server's HTTP replies through the Get, GetBytes, Key and server members of the
 * ServerTest base. Each test reads a raw reply, status line and headers included, and checks its
 * status, content type and body. The tests cover pages, scripts, images, the 403 page and how Help
 * and Connections open in a browser. Tests that change shared static state, Config.Security or the
 * Chrome registry entries, set it back in finally so later tests start from the default.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Solrofen.License;
using Solrofen.Utils;
using Xunit;

namespace Solrofen.Tests
{
    public class PageTests : ServerTest
    {
        /// <summary>
        /// Matches any $NAME$ placeholder, so a match means a placeholder was left unfilled.
        /// </summary>
        private static readonly Regex Token = new Regex("\\$[A-Za-z0-9_]+\\$");

        [Fact]
        public void HomePageNamesThePhoneAddressWithTheKeyAndLogsTheStart()
        {
            string page = Get("/home");

            Assert.StartsWith("HTTP/1.1 200 OK", page);
            // The phone link has to carry su= followed by exactly 8 letters or digits, the shape
            // of a key that MakeSecurity8 makes.
            Assert.Matches("<a href=\"http://127\\.0\\.0\\.1:18080/v/screen\\?su=[A-Za-z0-9]{8}\">", page);
            Assert.Contains("SCREEN " + Restrict.GetVersion(), page);
            Assert.DoesNotMatch(Token, page);
            string log = Path.Combine(Config.Local, Restrict.GetVersion() + "_trace.log");
            Assert.Contains("Start Server On Version : " + Restrict.GetVersion(), File.ReadAllText(log));
        }

        [Fact]
        public void PhonePageNeedsTheKeyWhileSecurityIsOn()
        {
            string key = Key();
            Assert.StartsWith("HTTP/1.1 200 OK", Get("/v/screen?su=" + key));
            Assert.StartsWith("HTTP/1.1 403 Forbidden", Get("/v/screen"));
            // Lowercasing the key and adding an x makes a value that cannot equal the key, so this
            // must be refused.
            Assert.StartsWith("HTTP/1.1 403 Forbidden", Get("/v/screen?su=" + key.ToLower() + "x"));
            // Config.Security is static, so turning it off affects every request until the finally
            // below turns it back on.
            Config.Security = false;
            try
            {
                Assert.StartsWith("HTTP/1.1 200 OK", Get("/v/screen"));
                Assert.Contains("var MB_CFG = { ws: '/v/mbws' };", Get("/v/js/mb.cfg.js"));
            }
            finally
            {
                Config.Security = true;
            }
        }

        [Fact]
        public void EveryPageAndScriptIsServedFilledIn()
        {
            string[] pages = { "/home", "/connections", "/v/home", "/v/help", "/v/screen?su=" + Key() };
            string[] scripts = { "/s_com_ws.js", "/s_msg_box.js", "/s_btn_menu.js", "/s_btn_btn.js", "/v/js/pc.ws.js",
                                 "/v/js/mb.ws.js", "/v/js/pc.cfg.js", "/v/js/mb.cfg.js", "/v/js/v.t.js" };
            foreach (string url in pages)
            {
                Assert.Contains("Content-Type: text/html; charset=utf-8", Get(url));
            }
            foreach (string url in scripts)
            {
                string script = Get(url);
                Assert.Contains("Content-Type: application/javascript; charset=utf-8", script);
                Assert.DoesNotMatch(Token, script);
            }
            // The counts are fixed numbers of style and type entries that the filled-in scripts
            // must hold.
            Assert.Equal(9, Regex.Matches(Get("/s_btn_btn.js"), "name: '\\w+(style|type)',").Count);
            Assert.Equal(2, Regex.Matches(Get("/s_msg_box.js"), "name: '\\w+messagestyle',").Count);
            Assert.Contains("var APPSETTING = false;", Get("/s_btn_menu.js"));
        }

        [Fact]
        public void IconAndPngAreServedByTheLowerCasedFileName()
        {
            foreach (string url in new[] { "/favicon.ico", "/v/favicon.ico" })
            {
                Assert.Equal(16, new Icon(ImageBody(url, "image/x-icon")).Width);
            }
            // The .PNG extension is upper case, so this passes only because the extension is
            // lowercased before the image type is chosen.
            Assert.Equal(1, new Bitmap(ImageBody("/v/img/Info.PNG", "image/png")).Width);
        }

        /// <summary>
        /// Checks the 200 reply and its content type, and gives its body.
        /// </summary>
        private static Stream ImageBody(string url, string type)
        {
            byte[] reply = GetBytes(url);
            // ASCII decoding gives one char per byte, so the index found in the text is also the
            // byte offset of the body.
            string head = Encoding.ASCII.GetString(reply);
            Assert.StartsWith("HTTP/1.1 200 OK\r\nContent-Type: " + type + "\r\n", head);
            // The body starts after the blank line; the +4 skips the \r\n\r\n itself.
            int body = head.IndexOf("\r\n\r\n") + 4;
            return new MemoryStream(reply, body, reply.Length - body);
        }

        [Fact]
        public void UnknownUrlGets403WithTheUrlEncoded()
        {
            string reply = Get("/nothing<b>");

            Assert.StartsWith("HTTP/1.1 403 Forbidden", reply);
            // The <b> in the requested path has to come back as &lt;b&gt; in the 403 page.
            Assert.Contains("<font color='red'>403:</font>not support this type/nothing&lt;b&gt;</body>", reply);
        }

        [Fact]
        public void HelpAndConnectionsOpenInChrome()
        {
            string dir = Path.Combine(Path.GetTempPath(), "solrofen-chrome-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string chrome = Path.Combine(dir, "chrome.exe");
            string args = Path.Combine(dir, "args.txt");
            // The fake chrome.exe is a shell script that appends its arguments to args.txt, one
            // line per launch.
            File.WriteAllText(chrome, "#!/bin/sh\necho \"$@\" >> '" + args + "'\n");
            Process.Start("chmod", "+x " + chrome).WaitForExit();
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\Google\Chrome\BLBeacon", "version", "1.0");
            Registry.SetValue(@"HKEY_CLASSES_ROOT\ChromeHTML\shell\open\command", "", "\"" + chrome + "\" -- \"%1\"");
            try
            {
                Browsers.Refesh();
                server.OpenHelp();
                server.OpenConnections();
                // Waits up to 100 × 50 ms, which is 5 seconds, until both launches have written
                // their line.
                for (int i = 0; i < 100 && (!File.Exists(args) || File.ReadAllLines(args).Length < 2); i++) { Thread.Sleep(50); }

                Assert.Equal(Browsers.Brand.Chrome, Browsers.Name);
                string[] opened = File.ReadAllLines(args);
                Assert.Contains("http://127.0.0.1:18080/v/help --new-window --start-maximized --app", opened);
                Assert.Contains("http://127.0.0.1:18080/connections --new-window --start-maximized --app", opened);
                Assert.Contains("<li>/v/mbws?su=", Get("/v/help"));
            }
            finally
            {
                // Deletes the Chrome registry values and refreshes Browsers, so later tests no
                // longer pick Chrome.
                Registry.CurrentUser.OpenSubKey(@"Software\Google\Chrome\BLBeacon", true).DeleteValue("version");
                Registry.ClassesRoot.OpenSubKey(@"ChromeHTML\shell\open\command", true).DeleteValue("");
                Browsers.Refesh();
                Directory.Delete(dir, true);
            }
        }
    }
}
