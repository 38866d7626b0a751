// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.OAuth): the OAuth 1.0 credentials of the client, of a sign-in in progress and of a signed-in user.
namespace Telvonex.Web.OAuth
{
    public class ClientCredentials
    {
        public ClientCredentials(string key, string secret)
        {
            Key = key;
            Secret = secret;
        }

        public string Key { get; private set; }

        public string Secret { get; private set; }
    }

    public class TemporaryCredentials
    {
        public TemporaryCredentials(string token, string secret)
        {
            Token = token;
            Secret = secret;
        }

        public string Token { get; private set; }

        public string Secret { get; private set; }
    }

    public class TokenCredentials
    {
        public TokenCredentials(string token, string secret, ClientCredentials clientCredentials)
        {
            Token = token;
            Secret = secret;
            ClientCredentials = clientCredentials;
        }

        public string Token { get; private set; }

        public string Secret { get; private set; }

        public ClientCredentials ClientCredentials { get; private set; }
    }
}
