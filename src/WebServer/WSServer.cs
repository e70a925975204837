/*
 * Base of Server: the app handlers it drives, its trace log, and the numbering of the websocket
 * clients of one session.
 */
using System.Threading;
using Solrofen.Utils;

namespace Solrofen.WebServer
{
    public class WSServer
    {
        // Only _screen and _main are set by Server; the input handlers stay null.
        protected Handler _mouse = null;
        protected Handler _keyboard = null;
        protected Handler _gamepad = null;
        protected Handler _screen = null;
        protected Handler _main = null;

        public Logger Log = null;

        private static int _count = 0;

        /// <summary>
        /// Gives the next client of the session its number: 1, 2, 3...
        /// </summary>
        public static int NextCount()
        {
            return Interlocked.Increment(ref _count);
        }

        public void ResetCount()
        {
            _count = 0;
        }
    }
}
