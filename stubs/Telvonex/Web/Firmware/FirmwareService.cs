// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Firmware): the maker's firmware service is not rebuilt; it
// serves the firmware files of the web-services folder (WebServicesFolder): Firmware/<model>/<version>.bin, to a signed-in
// account only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Net;
using Telvonex.Web.OAuth;
using Telvonex.Web.WebService;

namespace Telvonex.Web.Firmware
{
    public class FirmwareService : IFirmwareService
    {
        private const string FirmwareFolder = "Firmware";
        private const int BufferSize = 64 * 1024;

        private readonly ITelvonexWebServiceHostsService hostsService;

        public FirmwareService(ITelvonexWebServiceHostsService hostsService)
        {
            this.hostsService = hostsService;
        }

        public Task<IEnumerable<Product>> GetProductsAsync(TokenCredentials credentials, IEnumerable<string> modelNames, CancellationToken ct)
        {
            return Task.Run(() =>
            {
                var folder = Authenticate(credentials);
                var products = new List<Product>();
                foreach (var model in modelNames.Distinct())
                {
                    var files = folder.List(Path.Combine(FirmwareFolder, model))
                        .Where(file => string.Equals(Path.GetExtension(file), ".bin", StringComparison.OrdinalIgnoreCase));
                    var firmware = new List<FirmwareInfo>();
                    foreach (var file in files)
                    {
                        Version version;
                        if (Version.TryParse(Path.GetFileNameWithoutExtension(file), out version))
                        {
                            firmware.Add(new FirmwareInfo(new FirmwareVersion(version.ToString()), FirmwareFolder + "/" + model + "/" + Path.GetFileName(file)));
                        }
                    }

                    if (firmware.Any())
                    {
                        products.Add(new Product(model, firmware));
                    }
                }

                return (IEnumerable<Product>)products;
            }, ct);
        }

        public async Task DownloadFirmwareAsync(Stream target, TokenCredentials credentials, FirmwareInfo firmwareInfo, Action<DownloadTaskProgress> progress, CancellationToken ct)
        {
            var folder = Authenticate(credentials);
            var file = Path.GetFullPath(Path.Combine(folder.Path, firmwareInfo.DownloadFirmwarePath));
            if (!file.StartsWith(Path.GetFullPath(Path.Combine(folder.Path, FirmwareFolder)), StringComparison.Ordinal) || !File.Exists(file))
            {
                throw new TelvonexWebException("No firmware file " + firmwareInfo.DownloadFirmwarePath);
            }

            using (var source = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read, BufferSize, true))
            {
                var buffer = new byte[BufferSize];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer, 0, buffer.Length, ct).ConfigureAwait(false)) > 0)
                {
                    await target.WriteAsync(buffer, 0, read, ct).ConfigureAwait(false);
                    received += read;
                    progress?.Invoke(new DownloadTaskProgress(received, source.Length));
                }
            }
        }

        private WebServicesFolder Authenticate(TokenCredentials credentials)
        {
            var folder = WebServicesFolder.FromHosts(hostsService);
            folder.Authenticate(credentials);
            return folder;
        }
    }
}
