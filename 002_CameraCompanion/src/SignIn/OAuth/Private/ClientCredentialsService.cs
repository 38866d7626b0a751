using Telvonex.Web.OAuth;

namespace CameraCompanion.SignIn.OAuth.Private
{
    /// <summary>
    /// The credentials that Camera Companion is known by to the maker's OAuth sign-in service.
    /// </summary>
    internal class ClientCredentialsService : IClientCredentialsService
    {
        private const string ClientKey = "CameraCompanion";
        private const string ClientSecret = "7d253b703b6c24c6376cc35f826c3e74";

        /// <summary>
        /// A new object on each call, always with the same two constant values.
        /// </summary>
        public ClientCredentials GetClientCredentials()
        {
            return new ClientCredentials(ClientKey, ClientSecret);
        }
    }
}
