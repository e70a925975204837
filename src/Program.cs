/*
 * Starts the program: the main window runs the web server until it is closed.
 */
using System;
using System.Windows.Forms;

namespace Solrofen
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
