// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.WebService): asks the maker's remote access service which version
// of the Remote Access ACAP a device runs. The service is not rebuilt: a Remote Access ACAP reports its version when it starts
// to the web services' folder (RemoteAccess/<SERIAL>.json, {"Version":"1.3.0"}; the device stand-in writes it there), and this
// reads the report, for a signed-in user (token credentials) with the site's application certificate.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Web.DeviceSignalChannel;
using Telvonex.Web.OAuth;

namespace Telvonex.Web.WebService
{
    public interface IRemoteAccessAcapVersionService
    {
        Task<Version> GetVersionAsync(DeviceSerialNumber serialNumber, X509Certificate2 applicationCertificate, TokenCredentials credentials, CancellationToken ct);
    }

    public class RemoteAccessAcapVersionService : IRemoteAccessAcapVersionService
    {
        private readonly ITelvonexWebServiceHostsService hostsService;

        public RemoteAccessAcapVersionService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<Version> GetVersionAsync(DeviceSerialNumber serialNumber, X509Certificate2 applicationCertificate, TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(serialNumber, nameof(serialNumber));
            Parameter.RequiresNotNull(applicationCertificate, nameof(applicationCertificate));

            return Task.Run(() =>
            {
                var folder = WebServicesFolder.FromHosts(hostsService);
                folder.Authenticate(credentials);
                var report = folder.Read<AcapReport>(Path.Combine("RemoteAccess", WebServicesFolder.FileName(serialNumber.Value)));
                Version version;
                if (report == null || !Version.TryParse(report.Version, out version))
                {
                    throw new TelvonexWebException("No Remote Access ACAP of device " + serialNumber + " has reported its version.");
                }

                return version;
            }, ct);
        }

        private class AcapReport
        {
            public string Version { get; set; }
        }
    }
}
