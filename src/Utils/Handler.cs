/*
 * Base of the app handlers. It holds the websocket clients of its app and the session key that
 * guards the phone's pages, and leaves the URL table, the placeholders and the client roles to the
 * app handler.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Solrofen.Utils
{
    public abstract class Handler : IDisposable
    {
        private const string KEY_LETTERS = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        protected List<ClientPoint> _clients = new List<ClientPoint>();

        public bool MainApp = false;
        public string SecurityKey = string.Empty;

        /// <summary>
        /// Makes a new SecurityKey of 8 random letters and digits.
        /// </summary>
        public void MakeSecurity8()
        {
            byte[] data = new byte[8];
            using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
            {
                rng.GetBytes(data);
            }
            char[] key = new char[data.Length];
            for (int i = 0; i < data.Length; i++) { key[i] = KEY_LETTERS[data[i] % KEY_LETTERS.Length]; }
            SecurityKey = new string(key);
        }

        /// <summary>
        /// Closes every client; each one then leaves the list through OnClientDisconnected.
        /// </summary>
        public virtual void OnServerClosed()
        {
            ClientPoint[] clients;
            lock (_clients) { clients = _clients.ToArray(); }
            foreach (ClientPoint cp in clients) { cp.Close(); }
        }

        public virtual void Dispose()
        {
        }

        public void Remove(ClientPoint cp)
        {
            lock (_clients) { _clients.Remove(cp); }
        }

        /// <summary>
        /// One line per client (number, role, remote address), joined by &lt;br&gt;.
        /// </summary>
        public string ClientsToString()
        {
            lock (_clients) { return string.Join("<br>", _clients); }
        }

        public string GetConnections()
        {
            return WebServer.Defines.GetURL(WebServer.Defines.HOME_CONNECTIONS);
        }

        public abstract string GetVersion();
        public abstract string GetHelp();
        public abstract bool IsWebSocketURL(string url, Dictionary<string, string> paramter);
        public abstract void Add(ClientPoint cp);
        public abstract bool IsGoodURL(string url, Dictionary<string, string> paramter);
        public abstract string GetHTMLByURL(string url);
        public abstract bool AddReplacesEx(Dictionary<string, string> replace, string url);
    }
}
