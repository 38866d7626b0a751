// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.OAuth): the OAuth credentials (token and secret) that the web
// services hand out to a signed-in device.
namespace Telvonex.Web.OAuth
{
    public class OAuthCredentials
    {
        public OAuthCredentials(string token, string secret)
        {
            Token = token;
            Secret = secret;
        }

        public string Token { get; private set; }

        public string Secret { get; private set; }
    }
}
