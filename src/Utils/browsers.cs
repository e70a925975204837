/*
 * Chooses a browser from what is installed and launches pages of the local service in it. Refesh
 * records the brand in Name and caches the executable path in CHROME or EDGE. The launch methods
 * read both, so Refesh must run before any page is opened. Relative addresses are joined to
 * Config.Protocol, Host.IP and Config.Port. The last launched process can be kept in _homepage so
 * that CloseHomepage can end it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace Solrofen.Utils
{
    /// <summary>
    /// BLBeacon : chrome version
    /// "HKEY_CURRENT_USER\Software\Google\Chrome\BLBeacon", "version", ""
    /// Reg path           : HKEY_CLASSES_ROOT\ChromeHTML\shell\open\command
    /// </summary>
    public class Browsers {

        public enum Brand { Unknow = 0x00, Chrome = 0x01, Edge };
        public static Brand Name = Brand.Unknow;
        private const string REG_CHROME_PATH = @"HKEY_CURRENT_USER\Software\Google\Chrome\BLBeacon";
        private const string REG_CHROME_VER = "version";
        private const string REG_CHROME_COMMAND = @"HKEY_CLASSES_ROOT\ChromeHTML\shell\open\command";
        private const string REG_CHROME = @"chrome.exe";
        // =====
        private static Dictionary<string, string> _browsers = new Dictionary<string, string>();
        /// <summary>
        /// Process that CloseHomepage ends. Chrome launches set it only for home-page opens, while
        /// Edge and default launches replace it on every successful start.
        /// </summary>
        private static System.Diagnostics.Process _homepage = null;
        //=====================================================================================================
        public static void Refesh() {
            // Chrome is checked first, so it wins when both browsers are installed. Each branch
            // also fills the path field that its launcher uses as the executable.
            if (IsChromeAvailable()) {
                Name = Brand.Chrome;
                GetChromePath();
            } else if (IsEdgeAvailable()) {
                Name = Brand.Edge;
                GetEdgePath();
            } else {
                Name = Brand.Unknow;
            }
        }
        // =====
        private static string CHROME = "";
        public static bool IsChromeAvailable() {
            // Chrome counts as installed whenever its registry version value reads back as
            // anything other than an empty string.
            if (string.Empty == Host.ReadRegistry(REG_CHROME_PATH, REG_CHROME_VER)) return false;
            return true;
        }
        public static string GetChromePath() {
            string path = Host.ReadRegistry(REG_CHROME_COMMAND, "");
            // Cuts the open command just after "chrome.exe" and strips the quotes. For example,
            // "C:\Apps\chrome.exe" -- "%1" has "chrome.exe" at index 9, so Substring(0, 19) keeps
            // the opening quote and the path, and Replace leaves C:\Apps\chrome.exe.
            CHROME = path.Substring(0, path.IndexOf(REG_CHROME) + REG_CHROME.Length).Replace("\"", "");
            return CHROME;
        }
        private static void OpenNewChrome(string url, bool ishomeqr = false,bool exurl = false) {
            try {
                System.Diagnostics.Process browser = new System.Diagnostics.Process();
                browser.StartInfo.FileName = CHROME;
                // There are three address forms. With exurl the url passes unchanged, a leading
                // slash is appended straight after the port, and any other url gets a slash
                // inserted, so "help" and "/help" both become Protocol + IP + ":" + Port +
                // "/help".
                if (exurl) {
                    // These Chrome switches request a new, maximized, app-style window.
                    browser.StartInfo.Arguments = url + " --new-window --start-maximized --app";
                } else if(url.StartsWith("/")) {
                    browser.StartInfo.Arguments = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + url + " --new-window --start-maximized --app";
                } else {
                    browser.StartInfo.Arguments = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + @"/" + url + " --new-window --start-maximized --app";
                }
                browser.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                browser.Start();
                if (ishomeqr) _homepage = browser;
            } catch {; }
        }
        // =====
        private static string EDGE = "";
        public static bool IsEdgeAvailable() {
            // Edge is detected only by its executable existing under Host.PROGRAM_FILES. No
            // registry lookup is made.
            if (File.Exists(Host.PROGRAM_FILES + "\\Microsoft\\Edge\\Application\\msedge.exe")) return true;
            return false;
        }
        public static string GetEdgePath() {
            EDGE = Host.PROGRAM_FILES + "\\Microsoft\\Edge\\Application\\msedge.exe";
            return EDGE;
        }
        private static void OpenNewEdge(string url, bool ishomeqr = false,bool exurl = false) {
            try {
                System.Diagnostics.Process browser = new System.Diagnostics.Process();
                browser.StartInfo.FileName = EDGE;
                // Uses the same three address forms as Chrome, but adds no command-line switches.
                if (exurl) {
                    browser.StartInfo.Arguments = url;
                } else if (url.StartsWith("/")) {
                    browser.StartInfo.Arguments = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + url;
                } else {
                    browser.StartInfo.Arguments = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + @"/" + url;
                }
                browser.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                browser.Start();
                // This is stored even when ishomeqr is false, so a later help or connections
                // window replaces the home-page reference.
                _homepage = browser;
            }
            catch (Exception) {; }
        }
        // =====
        public static void OpenWithNewWindow(string url) {
            // Name decides the launcher. Until Refesh runs it stays Unknow, and every page goes to
            // the default browser.
            if      (Name == Brand.Chrome) OpenNewChrome(url);
            else if (Name == Brand.Edge  ) OpenNewEdge(url);
            else                           OpenByDefault(url);
        }
        public static void OpenByDefault(string url, bool ishomeqr = false,bool exurl = false) {
            try {
                System.Diagnostics.Process browser = new System.Diagnostics.Process();
                // With shell execution the address itself is the file to open, so Windows hands it
                // to the registered handler for its protocol.
                browser.StartInfo.UseShellExecute = true;
                if (exurl) {
                    browser.StartInfo.FileName = url;
                } else if(url.StartsWith("/")) {
                    browser.StartInfo.FileName = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + url;
                } else {
                    browser.StartInfo.FileName = Config.Protocol + Host.IP + ":" + Config.Port.ToString() + @"/" + url;
                }
                browser.StartInfo.WindowStyle = ProcessWindowStyle.Maximized;
                browser.Start();
                _homepage = browser;
            }
            catch (Exception) {; }
        }

        /// <summary>
        /// Uses the same brand choice as OpenWithNewWindow, but flags the launch as the home page
        /// so that Chrome also records the process.
        /// </summary>
        public static void OpenHomePage(string url) {
            if      (Name == Brand.Chrome) OpenNewChrome(url, true);
            else if (Name == Brand.Edge  ) OpenNewEdge(url, true);
            else                           OpenByDefault(url, true);            
        }
        public static void CloseHomepage() {
            // Any failure from Kill is swallowed and the reference is cleared either way, so a
            // second call does nothing.
            if (_homepage != null) {
                try {
                    _homepage.Kill();
                }
                catch {; }
                _homepage = null;
            }
        }
    }
}
