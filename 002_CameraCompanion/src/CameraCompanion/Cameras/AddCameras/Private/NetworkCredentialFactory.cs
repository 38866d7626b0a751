/*
 * Wraps a user name and password into a System.Net NetworkCredential, handing both values to its
 * constructor unchanged and unchecked.
 */
using System.Net;
using CameraCompanion.Components.SetupWizard.AddCameras;

namespace CameraCompanion.Cameras.AddCameras.Private
{
    internal class NetworkCredentialFactory : INetworkCredentialFactory
    {
        public NetworkCredential CreateNetworkCredential(string userName, string password)
        {
            return new NetworkCredential(userName, password);
        }
    }
}
