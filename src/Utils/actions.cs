/*
 * Turns a requested action into a page opened on this PC. Call picks the helper, the helper asks
 * the handler for the page address, and Browsers.OpenWithNewWindow opens it in whichever browser
 * Browsers.Refesh last chose.
 */
using System;

namespace Solrofen.Utils {
    public class Actions {

        public enum Action { UNKNOW = 0x00, ACT_PCHELP = 0x01, ACT_PCCONNECTIONS };

        /// <summary>
        /// Any value other than ACT_PCHELP or ACT_PCCONNECTIONS, including UNKNOW, matches no case
        /// and does nothing.
        /// </summary>
        public static void Call(Action act, Handler hander = null, ClientPoint client = null, string param = "") {
            switch (act) {
                case Action.ACT_PCHELP:
                    ShowHelpOnPC(hander, client);
                    break;
                case Action.ACT_PCCONNECTIONS:
                    ShowConnectionsOnPC(hander, client);
                    break;
            }
        }

        /// <summary>
        /// With a null handler no address can be built, so no window opens.
        /// </summary>
        private static void ShowHelpOnPC(Handler hander, ClientPoint client) {
            if (hander != null)
                Browsers.OpenWithNewWindow(hander.GetHelp());
        }
        private static void ShowConnectionsOnPC(Handler hander, ClientPoint client) {
            if (hander != null)
                Browsers.OpenWithNewWindow(hander.GetConnections());
        }

    }
}
