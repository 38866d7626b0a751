// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.OAuth): the OAuth 1.0 sign-in with the maker's account. The
// sign-in service is not rebuilt: the end points stand in a folder (see WebServicesFolder). Temporary credentials are handed
// out to the client, the sign-in page (OAuth/Authorize.html, shown in the program's browser) takes the account's e-mail and
// password and goes on to the client's callback address with the verifier, and only a verifier that names an account with
// its password is exchanged for token credentials.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Web.OAuth
{
    public interface IOAuthService
    {
        Task<TemporaryCredentials> AcquireTemporaryCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, Uri callbackUrl,
            CancellationToken ct = default(CancellationToken));

        Task<TokenCredentials> AcquireTokenCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials,
            TemporaryCredentials temporaryCredentials, string verifier, CancellationToken ct = default(CancellationToken));
    }

    public class OAuthService : IOAuthService
    {
        public Task<TemporaryCredentials> AcquireTemporaryCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials, Uri callbackUrl,
            CancellationToken ct = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromEndpoint(endpoint);
                RequireClient(clientCredentials);
                var credentials = new TemporaryCredentials(NewToken(), NewToken());
                folder.Write(Path.Combine("OAuth", "Temporary", WebServicesFolder.FileName(credentials.Token)),
                    new WebServicesFolder.StoredToken
                    {
                        Token = credentials.Token,
                        Secret = credentials.Secret,
                        ClientKey = clientCredentials.Key,
                        Callback = callbackUrl.AbsoluteUri
                    });
                folder.WriteText(TelvonexOAuthEndpointsService.AuthorizePath, SignInPage(callbackUrl));
                return credentials;
            }, ct);
        }

        public Task<TokenCredentials> AcquireTokenCredentialsAsync(Uri endpoint, ClientCredentials clientCredentials,
            TemporaryCredentials temporaryCredentials, string verifier, CancellationToken ct = default(CancellationToken))
        {
            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromEndpoint(endpoint);
                RequireClient(clientCredentials);
                var temporaryFile = Path.Combine("OAuth", "Temporary", WebServicesFolder.FileName(temporaryCredentials.Token));
                var temporary = folder.Read<WebServicesFolder.StoredToken>(temporaryFile);
                if (temporary == null || temporary.Secret != temporaryCredentials.Secret || temporary.ClientKey != clientCredentials.Key)
                {
                    throw new InvalidCredentialsWebException("The temporary credentials are not valid.");
                }

                folder.Delete(temporaryFile);
                var account = folder.FindAccount(AccountOf(verifier, out var password));
                if (account == null || account.Password != password)
                {
                    throw new InvalidCredentialsWebException("The verifier is not valid.");
                }

                var credentials = new TokenCredentials(NewToken(), NewToken(), clientCredentials);
                folder.Write(Path.Combine("OAuth", "Tokens", WebServicesFolder.FileName(credentials.Token)),
                    new WebServicesFolder.StoredToken
                    {
                        Token = credentials.Token,
                        Secret = credentials.Secret,
                        ClientKey = clientCredentials.Key,
                        Account = account.Email
                    });
                return credentials;
            }, ct);
        }

        /// <summary>
        /// The verifier the sign-in page hands on: the account's e-mail and password, UTF-8, separated by a line feed, in Base64.
        /// </summary>
        private static string AccountOf(string verifier, out string password)
        {
            password = null;
            try
            {
                var text = Encoding.UTF8.GetString(Convert.FromBase64String(verifier ?? string.Empty));
                var separator = text.IndexOf('\n');
                if (separator < 0)
                {
                    return null;
                }

                password = text.Substring(separator + 1);
                return text.Substring(0, separator);
            }
            catch (FormatException)
            {
                return null;
            }
        }

        private static void RequireClient(ClientCredentials clientCredentials)
        {
            if (clientCredentials == null || string.IsNullOrEmpty(clientCredentials.Key) || string.IsNullOrEmpty(clientCredentials.Secret))
            {
                throw new InvalidCredentialsWebException("The client credentials are not valid.");
            }
        }

        private static string NewToken()
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        }

        private static string SignInPage(Uri callbackUrl)
        {
            var callback = WebUtility.HtmlEncode(callbackUrl.AbsoluteUri);
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>Sign in</title><script>" +
                   "function signIn(){var q=/[?&]oauth_token=([^&]*)/.exec(location.search);" +
                   "var v=btoa(unescape(encodeURIComponent(document.getElementById('email').value+'\\n'+document.getElementById('password').value)));" +
                   "location.href=document.getElementById('callback').value+'?oauth_token='+(q?q[1]:'')+'&oauth_verifier='+encodeURIComponent(v);return false;}" +
                   "</script></head><body><form onsubmit=\"return signIn()\"><input type=\"hidden\" id=\"callback\" value=\"" + callback + "\">" +
                   "<p>E-mail <input id=\"email\" type=\"text\"></p><p>Password <input id=\"password\" type=\"password\"></p>" +
                   "<p><input type=\"submit\" value=\"Sign in\"></p></form></body></html>";
        }
    }
}
