using System.Net;
using Telvonex.Core.Logging;

// ServicePointManager is obsolete for new code, but it still rules HttpWebRequest, which HttpTaskClient uses.
#pragma warning disable SYSLIB0014

namespace Common.Net.Private
{
    /// <summary>
    /// Sets the process-wide HTTP connection rules (System.Net.ServicePointManager) that the requests to
    /// cameras and web services made through HttpWebRequest (HttpTaskClient) follow.
    /// </summary>
    internal class ServicePointConfigurator : IServicePointConfigurator
    {
        // Live view, snapshots and configuration requests to one camera run side by side.
        private const int ConnectionLimitPerHost = 50;

        public void ConfigureServicePoint()
        {
            ServicePointManager.DefaultConnectionLimit = ConnectionLimitPerHost;

            // Cameras answer a request body at once; waiting for "100 Continue" only delays every POST.
            ServicePointManager.Expect100Continue = false;

            // Small requests (PTZ moves, parameter writes) go out without waiting for a full packet.
            ServicePointManager.UseNagleAlgorithm = false;

            Log.Info("Service point configured: connection limit {0}, Expect100Continue {1}, Nagle {2}",
                ServicePointManager.DefaultConnectionLimit, ServicePointManager.Expect100Continue,
                ServicePointManager.UseNagleAlgorithm);
        }
    }
}
