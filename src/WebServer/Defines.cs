/*
 * Holds the server's own routing table: the home page, the connections page and the shared
 * scripts. Same shape as Screen.Defines: a key names each entry, and parallel dictionaries map it
 * to its URL path and to its embedded resource name; lookups compare the whole path
 * case-insensitively.
 */
using System.Collections.Generic;

namespace Solrofen.WebServer
{
    class Defines
    {
        public const string HOME = "HOME";
        public const string HOME_CONNECTIONS = "HOME_CONNECTIONS";
        public const string COM_WS_JS = "COM_WS_JS";
        public const string MSG_BOX_JS = "MSG_BOX_JS";
        public const string BTN_MENU_JS = "BTN_MENU_JS";
        public const string BTN_BTN_JS = "BTN_BTN_JS";

        private static Dictionary<string, string> SERVER_URL = new Dictionary<string, string>
        {
            {HOME,             "/home"},
            {HOME_CONNECTIONS, "/connections"},
            {COM_WS_JS,        "/s_com_ws.js"},
            {MSG_BOX_JS,       "/s_msg_box.js"},
            {BTN_MENU_JS,      "/s_btn_menu.js"},
            {BTN_BTN_JS,       "/s_btn_btn.js"},
        };
        private static Dictionary<string, string> SERVER_HTML = new Dictionary<string, string>
        {
            {HOME,             "s_home.html"},
            {HOME_CONNECTIONS, "s_connections.html"},
            {COM_WS_JS,        "s_com_ws.js"},
            {MSG_BOX_JS,       "s_msg_box.js"},
            {BTN_MENU_JS,      "s_btn_menu.js"},
            {BTN_BTN_JS,       "s_btn_btn.js"},
        };

        public static bool IsGoodURL(string url)
        {
            return GetHTMLByURL(url) != string.Empty;
        }
        /// <summary>
        /// An unknown key gives an empty string rather than an exception.
        /// </summary>
        public static string GetURL(string key)
        {
            if (SERVER_URL.ContainsKey(key)) { return SERVER_URL[key]; }
            return string.Empty;
        }
        public static string GetHTMLByURL(string url)
        {
            foreach (string k in SERVER_URL.Keys)
            {
                if (SERVER_URL[k].ToLower() == url.ToLower()) { return SERVER_HTML[k]; }
            }
            return string.Empty;
        }
    }
}
