using Telvonex.Core.Contracts;
using CameraCompanion.Sites.Access.Password;
using System.Collections.Generic;
using System.Net;

namespace CameraCompanion.Cameras.AddCameras
{
    /// <summary>
    /// Builds the ordered list of credentials to try against a camera.
    /// </summary>
    internal class CredentialsProposer : ICredentialsProposer
    {
        private readonly IAdminUserNameSetting adminUserNameSetting;

        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialsProposer"/> class.
        /// </summary>
        /// <param name="adminUserNameSetting">Admin user name setting.</param>
        public CredentialsProposer(IAdminUserNameSetting adminUserNameSetting)
        {
            Parameter.RequiresNotNull(adminUserNameSetting, "adminUserNameSetting");
            this.adminUserNameSetting = adminUserNameSetting;
        }

        /// <summary>
        /// Creates the suggested <see cref="NetworkCredential">credentials</see> for the given password as a list ordered by precedence.
        /// </summary>
        /// <param name="password">The suggested password to use.</param>
        /// <param name="includeDefaultPassword">A value indicating whether or not to also include suggestions for the vendor default password.</param>
        /// <returns>A list of suggested credentials, ordered by precedence.</returns>
        /// <remarks>
        /// Currently the returned credentials only consists of various combinations of the known admin and user usernames
        /// and the supplied password and optionally the default password.
        /// </remarks>
        public IList<NetworkCredential> CreateSuggestedCredentials(string password, bool includeDefaultPassword)
        {
            // The order is the precedence: the default Telvonex user name comes first, then the
            // configured admin user name, both with the supplied password. There is no
            // de-duplication, so if the admin name equals the default one the same pair appears
            // twice.
            var credentials = new List<NetworkCredential>()
            {
                // Default Telvonex user name
                new NetworkCredential(DefaultCredentials.TelvonexUserName, password),
                // User selected admin user
                new NetworkCredential(this.adminUserNameSetting.Value, password)
            };

            // Yields 2 entries, or 4 with the default password. Pairs using the supplied password
            // always come before those using the default password.
            if (includeDefaultPassword)
            {
                // Telvonex default password
                credentials.Add(new NetworkCredential(DefaultCredentials.TelvonexUserName, DefaultCredentials.DefaultTelvonexPassword));
                // User selected admin user with default Telvonex password
                credentials.Add(new NetworkCredential(this.adminUserNameSetting.Value, DefaultCredentials.DefaultTelvonexPassword));
            }

            // A new list is built on each call, so callers may modify it.
            return credentials;
        }
    }
}
