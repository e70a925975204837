/*
 * Holds the fixed routing tables of the screen pages. A key names each page, script, websocket
 * endpoint and icon, and parallel dictionaries map that key to its URL path, to its embedded
 * resource name and to whether it is a security target. Every lookup scans the keys and compares
 * the whole path case-insensitively, so any extra text, such as a trailing slash, makes a URL
 * unknown.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Solrofen.Utils;

namespace Solrofen.Screen
{
    class Defines
    {
        public const string APPLIACTION = "SCREEN";
        public const int MAX_PLAYER = 1;
        public const int MAX_MONITER = 1;

        public const string SCREEN_HOME = "SCREEN_HOME";
        public const string SCREEN_SCREEN = "SCREEN_SCREEN";
        public const string SCREEN_HELP = "SCREEN_HELP";
        public const string SCREEN_WEBSOCKET_PC = "SCREEN_WEBSOCKET_PC";
        public const string SCREEN_WEBSOCKET_MOBILE = "SCREEN_WEBSOCKET_MOBILE";
        public const string SCREEN_PCWS_JS = "SCREEN_PCWS_JS";
        public const string SCREEN_MBWS_JS = "SCREEN_MBWS_JS";
        public const string SCREEN_PCFG_JS = "SCREEN_PCFG_JS";
        public const string SCREEN_MCFG_JS = "SCREEN_MCFG_JS";
        public const string SCREEN_VT_JS = "SCREEN_VT_JS";
        public const string FAVICON_ICO = "FAVICON_ICO";

        private static Dictionary<string, string> SCREEN_URL = new Dictionary<string, string>
        {
            {SCREEN_SCREEN,    "/v/screen"},
            {SCREEN_HOME,      "/v/home"},
            {SCREEN_HELP,      "/v/help"},
            {SCREEN_WEBSOCKET_PC,   "/v/pcws"},
            {SCREEN_WEBSOCKET_MOBILE,   "/v/mbws"},
            {SCREEN_PCWS_JS,        "/v/js/pc.ws.js"},
            {SCREEN_MBWS_JS,        "/v/js/mb.ws.js"},
            {SCREEN_PCFG_JS,        "/v/js/pc.cfg.js"},
            {SCREEN_MCFG_JS,        "/v/js/mb.cfg.js"},
            {SCREEN_VT_JS,        "/v/js/v.t.js"},
            {FAVICON_ICO,     "/favicon.ico"},
        };
        /// <summary>
        /// Must contain every key of SCREEN_URL, because GetHTMLByURL indexes it with keys found
        /// there and would throw KeyNotFoundException otherwise; the websocket endpoints map to
        /// empty strings because they have no page.
        /// </summary>
        private static Dictionary<string, string> SCREEN_HTML = new Dictionary<string, string>
        {
            {SCREEN_SCREEN,    "v_screen.html"},
            {SCREEN_HOME,      "v_home.html"},
            {SCREEN_HELP,      "v_help.html"},
            {SCREEN_WEBSOCKET_PC,   ""},
            {SCREEN_WEBSOCKET_MOBILE,   ""},
            {SCREEN_PCWS_JS,        "v_pc_ws.js"},
            {SCREEN_MBWS_JS,        "v_mb_ws.js"},
            {SCREEN_PCFG_JS,        "v_pc_cfg.js"},
            {SCREEN_MCFG_JS,        "v_mb_cfg.js"},
            {SCREEN_VT_JS,        "v_v_t.js"},
            {FAVICON_ICO,     "favicon.ico"},
        };


        /// <summary>
        /// /V/Home matches /v/home; a null url throws NullReferenceException on ToLower.
        /// </summary>
        public static bool IsGoodURL(string url)
        {
            foreach (string k in SCREEN_URL.Keys)
            {
                if (SCREEN_URL[k].ToLower() == url.ToLower()) { return true; }
            }
            return false;
        }
        /// <summary>
        /// An unknown key gives an empty string rather than an exception.
        /// </summary>
        public static string GetURL(string key)
        {
            if (SCREEN_URL.ContainsKey(key)) { return SCREEN_URL[key]; }
            return string.Empty;
        }
        /// <summary>
        /// An empty result comes both from an unknown key and from the websocket entries.
        /// </summary>
        public static string GetHTML(string key)
        {
            if (SCREEN_HTML.ContainsKey(key)) { return SCREEN_HTML[key]; }
            return string.Empty;
        }
        /// <summary>
        /// /V/JS/pc.ws.js gives v_pc_ws.js, while /v/pcws gives an empty string, the same as an
        /// unknown URL.
        /// </summary>
        public static string GetHTMLByURL(string url)
        {
            foreach (string k in SCREEN_URL.Keys)
            {
                if (SCREEN_URL[k].ToLower() == url.ToLower()) { return SCREEN_HTML[k]; }
            }
            return string.Empty;
        }

        /// <summary>
        /// Only the screen view and the mobile websocket are true.
        /// </summary>
        private static Dictionary<string, bool> SecurityUp = new Dictionary<string, bool>
        {
            {SCREEN_SCREEN,    true},
            {SCREEN_HOME,      false},
            {SCREEN_HELP,      false},
            {SCREEN_WEBSOCKET_PC,   false},
            {SCREEN_WEBSOCKET_MOBILE,   true},
            {SCREEN_PCWS_JS,        false},
            {SCREEN_MBWS_JS,        false},
            {SCREEN_PCFG_JS,        false},
            {SCREEN_MCFG_JS,        false},
            {SCREEN_VT_JS,        false},
            {FAVICON_ICO,     false},
        };
        /// <summary>
        /// /v/mbws gives true and /v/pcws gives false; a URL that is not in SCREEN_URL also gives
        /// false.
        /// </summary>
        public static bool IsSecurityUpTarget(string url)
        {
            foreach (string k in SCREEN_URL.Keys)
            {
                if (SCREEN_URL[k].ToLower() == url.ToLower()
                    && SecurityUp.ContainsKey(k))
                {
                    return SecurityUp[k];
                }
            }
            return false;
        }
    }
}
