/*
 * Small shared types: the listener status, the role of a websocket client and the separators of
 * the text messages such as #SCF#:::W:390,H:844.
 */
namespace Solrofen.Utils.Types
{
    public enum ConnectStatus { Open, Closed };
}

namespace Solrofen.Utils
{
    public enum PlayerType { Unknow = 0x00, Self, Player1, Monitor0 };

    public class WebsocketKeys
    {
        public static readonly string[] KEY_SPLIT = { ":::" };
    }

    public class SplitLetter
    {
        public static readonly char[] COMMA = { ',' };
    }
}
