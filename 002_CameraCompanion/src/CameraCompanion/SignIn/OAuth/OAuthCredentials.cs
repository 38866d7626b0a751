/*
 * Holds an OAuth token and its secret as a serializable pair. Both properties are settable, and
 * the parameterless constructor sets each to an empty string rather than null.
 */
using System;

namespace CameraCompanion.SignIn.OAuth
{
    [Serializable]
    public class OAuthCredentials
    {
        public OAuthCredentials()
            : this(string.Empty, string.Empty)
        {
        }

        public OAuthCredentials(string token, string tokenSecret)
        {
            Token = token;
            TokenSecret = tokenSecret;
        }

        public string Token { get; set; }

        public string TokenSecret { get; set; }
    }
}
