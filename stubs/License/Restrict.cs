/*
 * Stand-in for the maker's licence check, which cannot be had here: no licence value passes.
 * GetVersion gives this assembly's version.
 */
namespace Solrofen.License
{
    public class Restrict
    {
        public static bool IsGoodLicense(string license)
        {
            return false;
        }

        public static string GetVersion()
        {
            return typeof(Restrict).Assembly.GetName().Version.ToString();
        }
    }
}
