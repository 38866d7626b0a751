using System.Collections.Generic;
using System.Net;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for class that come up with possible username/password combinations
    /// based on a specific password, to be able to auto authenticate
    /// over a cameras rtsp stream
    /// </summary>
    public interface ICredentialsProposer
    {
        /// <summary>
        /// Creates the suggested credentials.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="includeDefaultPassword">if set to <c>true</c> always include default password.</param>
        /// <returns>
        /// The creates list of credentials based on a specified password
        /// </returns>
        IList<NetworkCredential> CreateSuggestedCredentials(string password, bool includeDefaultPassword);
    }
}
