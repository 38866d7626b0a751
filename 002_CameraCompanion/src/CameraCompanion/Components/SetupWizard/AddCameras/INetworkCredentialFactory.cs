using System.Net;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    /// <summary>
    /// Interface for a factory that create <see cref="NetworkCredential"/>
    /// </summary>
    public interface INetworkCredentialFactory
    {
        /// <summary>
        /// Creates the network credential.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <returns>NetworkCredential with username and password based on parameters</returns>
        NetworkCredential CreateNetworkCredential(string userName, string password);
    }
}
