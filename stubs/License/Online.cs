/*
 * Stand-in for the maker's online service, which cannot be had here: it is never ready and holds
 * no data, so the server keeps its licence flag off and fills the plus texts with nothing.
 */
namespace Solrofen.License
{
    public class Online
    {
        public static bool Ready { get { return false; } }
        public static Plus plus = new Plus();

        public class Plus
        {
            public string Get(string key)
            {
                return string.Empty;
            }
        }
    }
}
