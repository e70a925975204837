/*
 * Keeps static default dimensions of 1024 by 768 and two screen-event hooks that always return
 * false, so no message is recognised or handled as a screen event.
 */
using Solrofen.Utils;


namespace Solrofen.Screen
{
    class ScreenCtrl
    {
        public static int WINTH = 1024;
        public static int HEIGHT = 768;

        //
        //---------------------------EVENT PHASE ---------------------//
        //

        public static bool OnScreenEvent(string msg, ClientPoint cp)
        {
            return false;
        }

        //
        // common method
        //

        public static bool IsScreenEvent(string msg)
        {
            return false;
        }
    }
}
