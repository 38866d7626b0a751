// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Firmware): the maker's firmware service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Net;
using Telvonex.Web.OAuth;

namespace Telvonex.Web.Firmware
{
    public interface IFirmwareService
    {
        /// <summary>The firmware offered for each of the models; a <see cref="TelvonexWebException"/> when the service
        /// cannot be reached or refuses the credentials.</summary>
        Task<IEnumerable<Product>> GetProductsAsync(TokenCredentials credentials, IEnumerable<string> modelNames, CancellationToken ct);

        /// <summary>Writes the firmware file to <paramref name="target"/>, reporting its progress.</summary>
        Task DownloadFirmwareAsync(Stream target, TokenCredentials credentials, FirmwareInfo firmwareInfo, Action<DownloadTaskProgress> progress, CancellationToken ct);
    }
}
