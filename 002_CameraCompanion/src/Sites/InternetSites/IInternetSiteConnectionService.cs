using System.Collections.Generic;
using System.Threading;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.Sites.InternetSites
{
    // Takes an internet site and resolves any 0.0.0.0 to its real ip address.
    // Then creates a connection to it
    public interface IInternetSiteConnectionService
    {
        // Returns a connection that provides username and password from the site. Does not use the site password
        IEnumerable<AsyncDeviceConnection> GetConnections(InternetSite internetSite, CancellationToken ct);

        // Returns a connection that provides username and password from the internet camera
        IEnumerable<AsyncDeviceConnection> GetConnections(IEnumerable<InternetCamera> cameras, CancellationToken ct);
    }
}
