/*
 * The main window: it picks the browser, runs one Server on a background thread, offers links to
 * the home, help and connections pages, and stops the server when it closes.
 */
using System.Threading;
using System.Windows.Forms;
using Solrofen.Utils;
using Solrofen.WebServer;

namespace Solrofen
{
    public class MainForm : Form
    {
        private readonly Server _server;

        public MainForm()
        {
            Text = "Solrofen";
            ClientSize = new System.Drawing.Size(320, 130);
            FlowLayoutPanel panel = new FlowLayoutPanel() { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            panel.Controls.Add(new Label() { AutoSize = true, Text = Config.Protocol + Host.IP + ":" + Config.Port });
            AddLink(panel, "Home page", () => _server.OpenHomePage());
            AddLink(panel, "Help", () => _server.OpenHelp());
            AddLink(panel, "Connections", () => _server.OpenConnections());
            Controls.Add(panel);

            Browsers.Refesh();
            _server = new Server();
            new Thread(() => _server.Start(Host.IP, Config.Port)) { IsBackground = true }.Start();
            FormClosed += (s, e) => _server.Stop();
        }

        private static void AddLink(Control panel, string text, System.Action open)
        {
            LinkLabel link = new LinkLabel() { AutoSize = true, Text = text };
            link.LinkClicked += (s, e) => open();
            panel.Controls.Add(link);
        }
    }
}
