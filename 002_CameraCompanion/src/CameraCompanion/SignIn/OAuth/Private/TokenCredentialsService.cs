/*
 * Keeps the signed-in OAuth token and secret in two places: a persistent setting, encrypted with
 * local-computer protection, and a static in-memory pair that is never saved. Stored values are
 * decrypted on every read through GetUnprotectedString. If decryption fails, that helper wipes the
 * setting and returns null, so HasCredentials becomes false and GetCredentials returns null.
 * GetCredentials rebuilds a TokenCredentials from the decrypted pair plus the current client
 * credentials.
 */
using System;
using System.Security.Cryptography;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Web.OAuth;
using CameraCompanion.Sites.Access.Password;

namespace CameraCompanion.SignIn.OAuth.Private
{
    internal class TokenCredentialsService : ITokenCredentialsService
    {
        private readonly ITokenCredentialsSetting tokenCredentialsSetting;
        private readonly IStringProtector stringProtector;
        private readonly IClientCredentialsService clientCredentialsService;
        /// <summary>
        /// Static, so every instance of the service shares one runtime pair for the life of the
        /// process; it is independent of the persisted setting.
        /// </summary>
        private static TokenCredentials runtimeCredentials;

        public TokenCredentialsService(
            ITokenCredentialsSetting tokenCredentialsSetting,
            IStringProtector stringProtector,
            IClientCredentialsService clientCredentialsService)
        {
            this.tokenCredentialsSetting = tokenCredentialsSetting;
            this.stringProtector = stringProtector;
            this.clientCredentialsService = clientCredentialsService;
        }

        /// <summary>
        /// Both the token and the secret must decrypt to non-empty strings. Because decryption
        /// failure clears the setting, merely reading this property can erase unreadable stored
        /// credentials.
        /// </summary>
        public bool HasCredentials => !string.IsNullOrEmpty(GetUnprotectedString(tokenCredentialsSetting.Value.Token)) &&
                                      !string.IsNullOrEmpty(GetUnprotectedString(tokenCredentialsSetting.Value.TokenSecret));

        public bool HasRuntimeCredentials => runtimeCredentials != null;

        public TokenCredentials GetCredentials()
        {
            // The check decrypts both values once, and they are decrypted again below; a failure
            // in the check has already cleared the setting before we return null.
            if (!HasCredentials)
            {
                return null;
            }
            OAuthCredentials protectedCredentials = tokenCredentialsSetting.Value;
            string unprotectedToken = GetUnprotectedString(protectedCredentials.Token);
            string unprotectedTokenSecret = GetUnprotectedString(protectedCredentials.TokenSecret);

            // Client credentials are fetched fresh on each call rather than stored with the token
            // pair.
            return new TokenCredentials(unprotectedToken, unprotectedTokenSecret, clientCredentialsService.GetClientCredentials());
        }

        public TokenCredentials GetRuntimeCredentials()
        {
            return runtimeCredentials;
        }

        public void StoreCredentials(TokenCredentials tokenCredentials)
        {
            // Only the token and secret are persisted; the client credentials inside
            // tokenCredentials are not written to the setting.
            string protectedToken = stringProtector.ProtectWithLocalComputer(tokenCredentials.Token);
            string protectedTokenSecret = stringProtector.ProtectWithLocalComputer(tokenCredentials.Secret);

            tokenCredentialsSetting.Value = new OAuthCredentials(protectedToken, protectedTokenSecret);
        }

        public void StoreRuntimeCredentials(TokenCredentials tokenCredentials)
        {
            runtimeCredentials = tokenCredentials;
        }

        public void RemoveCredentials()
        {
            // Replaces the setting with a default OAuthCredentials instead of null, so later reads
            // of Value.Token still have an object to read from.
            tokenCredentialsSetting.Value = new OAuthCredentials();
        }

        public void RemoveRuntimeCredentials()
        {
            runtimeCredentials = null;
        }

        /// <summary>
        /// Returns the decrypted text, or null after logging and clearing the stored credentials
        /// when the stored text is malformed or cannot be decrypted on this computer.
        /// </summary>
        private string GetUnprotectedString(string protectedString)
        {
            try
            {
                return stringProtector.UnprotectWithLocalComputer(protectedString);
            }
            catch (FormatException error)
            {
                Log.Info("Error with stored token. {0}", error);
            }
            catch (CryptographicException error)
            {
                Log.Info("Error with stored token. {0}", error);
            }

            // Reached only from the two catch blocks; removing the bad values keeps the same
            // failure from being logged on every later read.
            RemoveCredentials();
            return null;
        }
    }
}
