/*
 * Checks the static lookup tables used by the web server and the screen page. Each server key must
 * yield a URL that starts with a slash, is accepted by IsGoodURL when upper-cased, and resolves to
 * an embedded string resource. The screen table must give every page and script URL a resource and
 * leave the phone socket path without one, while still guarding it. HttpResource must recognise
 * icons and PNGs by extension in any letter case and nothing else.
 */
using System.Drawing;
using Solrofen.Properties;
using Solrofen.Utils;
using Xunit;
using ScreenDefines = Solrofen.Screen.Defines;
using ServerDefines = Solrofen.WebServer.Defines;

namespace Solrofen.Tests
{
    public class RuleTests
    {
        [Fact]
        public void ServerTableMapsEveryKeyToAnEmbeddedResource()
        {
            foreach (string key in new[] { ServerDefines.HOME, ServerDefines.HOME_CONNECTIONS, ServerDefines.COM_WS_JS,
                                           ServerDefines.MSG_BOX_JS, ServerDefines.BTN_MENU_JS, ServerDefines.BTN_BTN_JS })
            {
                string url = ServerDefines.GetURL(key);
                Assert.StartsWith("/", url);
                // The URL is upper-cased first, so this passes only if IsGoodURL ignores case.
                Assert.True(ServerDefines.IsGoodURL(url.ToUpper()));
                Assert.NotNull(Resources.ResourceManager.GetString(ServerDefines.GetHTMLByURL(url)));
            }
            // An unknown key gives an empty string, not null.
            Assert.Equal("", ServerDefines.GetURL("NOTHING"));
            // A trailing slash makes the URL unknown.
            Assert.False(ServerDefines.IsGoodURL("/home/"));
        }

        [Fact]
        public void ScreenTableMapsPagesToResourcesAndGuardsOnlyThePhone()
        {
            foreach (string url in new[] { "/v/screen", "/v/home", "/v/help", "/v/js/pc.ws.js", "/v/js/mb.ws.js",
                                           "/v/js/pc.cfg.js", "/v/js/mb.cfg.js", "/v/js/v.t.js" })
            {
                Assert.NotNull(Resources.ResourceManager.GetString(ScreenDefines.GetHTMLByURL(url)));
            }
            Assert.NotNull(Resources.favicon_ico);
            // The phone socket path has no page, so the lookup gives an empty string.
            Assert.Equal("", ScreenDefines.GetHTMLByURL("/v/mbws"));
            // Unlike the pages, the phone socket path is still guarded, and the check ignores
            // case.
            Assert.True(ScreenDefines.IsSecurityUpTarget("/V/MBWS"));
            Assert.True(ScreenDefines.IsSecurityUpTarget("/v/screen"));
            Assert.False(ScreenDefines.IsSecurityUpTarget("/v/pcws"));
            Assert.False(ScreenDefines.IsSecurityUpTarget("/v/home"));
        }

        [Fact]
        public void HttpResourceKnowsIconsAndPngsOnly()
        {
            Assert.Equal(typeof(Icon), HttpResource.GetObjectType("favicon.ico"));
            Assert.Equal(typeof(Bitmap), HttpResource.GetObjectType("blank.PNG"));
            Assert.Null(HttpResource.GetObjectType("v_home.html"));
            // Matches "favicon.ico" despite the different case and the "/v/img/" prefix.
            Assert.True(HttpResource.InHttpList("/v/img/Favicon.ICO"));
            Assert.False(HttpResource.InHttpList("/v/home"));
        }
    }
}
