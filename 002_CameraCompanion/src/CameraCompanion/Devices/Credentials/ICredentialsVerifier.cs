using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Credentials
{
    /// <summary>
    /// Tries candidate credentials against the device at the given address and port.
    /// </summary>
    public interface ICredentialsVerifier
    {
        /// <summary>
        /// The suggested credentials that the device accepts first; when it accepts none, the error of the first suggested.
        /// </summary>
        Task<NetworkCredential> GetCorrectCredentialsAsync(string address, int port, IList<NetworkCredential> suggestedCredentials, CancellationToken token = default(CancellationToken));
    }
}
