/*
 * Writes the HTTP replies of the server: images from the embedded resources, pages and scripts
 * with their $...$ placeholders filled, and the error pages. Every reply closes the connection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Solrofen.WebServer;

namespace Solrofen.Utils
{
    public class HttpResource
    {
        /// <summary>
        /// True when the file of the URL is an image that GetObjectType knows.
        /// </summary>
        public static bool InHttpList(string url)
        {
            return GetObjectType(Path.GetFileName(url.ToLower())) != null;
        }

        /// <summary>
        /// Icon for .ico, Bitmap for .png, null for any other name.
        /// </summary>
        public static Type GetObjectType(string name)
        {
            string ext = Path.GetExtension(name).ToLower();
            if (ext == ".ico") { return typeof(Icon); }
            if (ext == ".png") { return typeof(Bitmap); }
            return null;
        }

        public static void TransferFile(TcpClient client, Object obj, Type type)
        {
            MemoryStream ms = new MemoryStream();
            if (type == typeof(Icon))
            {
                ((Icon)obj).Save(ms);
                Reply(client, "200 OK", "image/x-icon", ms.ToArray());
            }
            else
            {
                ((Image)obj).Save(ms, ImageFormat.Png);
                Reply(client, "200 OK", "image/png", ms.ToArray());
            }
        }

        /// <summary>
        /// Replaces every key of replace in text and sends it with the content type of name.
        /// </summary>
        public static void TransferWithReplace(TcpClient client, string name, Dictionary<string, string> replace, string text)
        {
            foreach (KeyValuePair<string, string> kv in replace)
            {
                text = text.Replace(kv.Key, kv.Value);
            }
            string type = name.ToLower().EndsWith(".js") ? "application/javascript" : "text/html";
            Reply(client, "200 OK", type + "; charset=utf-8", Encoding.UTF8.GetBytes(text));
        }

        internal static void Reply(TcpClient client, string status, string type, byte[] body)
        {
            try
            {
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + type
                    + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                NetworkStream stream = client.GetStream();
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            finally
            {
                client.Close();
            }
        }
    }

    public class TransferFile
    {
        public void Error403(TcpClient client, string msg)
        {
            HttpResource.Reply(client, "403 Forbidden", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(Server.ERR403.Replace("$MESSAGE$", msg)));
        }

        public void TransferHTML(TcpClient client, string html)
        {
            HttpResource.Reply(client, "200 OK", "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
        }
    }
}
