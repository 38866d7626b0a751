// Stand-in for the maker's library Telvonex.Vapix (Telvonex.Vapix.Maintenance): upgrades a device's firmware by posting the
// firmware file to its firmwareupgrade.cgi; the device then restarts with the new firmware.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;

namespace Telvonex.Vapix.Maintenance
{
    public interface IFirmwareUpgradeClient
    {
        /// <summary>Sends the firmware to the device, which upgrades and restarts; a <see cref="VapixException"/> when the
        /// device refuses the file.</summary>
        Task UpgradeAsync(VapixDevice device, Stream firmware, CancellationToken ct);
    }

    public class FirmwareUpgradeClient : IFirmwareUpgradeClient
    {
        private const string Path = VapixHttp.CgiRoot + "admin/firmwareupgrade.cgi";

        /// <summary>firmwareupgrade.cgi?type=normal with the file as the body answers "OK", or an "Error" line.</summary>
        public async Task UpgradeAsync(VapixDevice device, Stream firmware, CancellationToken ct)
        {
            Parameter.RequiresNotNull(firmware, nameof(firmware));
            var content = new MemoryStream();
            await firmware.CopyToAsync(content, 81920, ct).ConfigureAwait(false);
            var answer = (await VapixHttp.PostAsync(device, Path, new[] { VapixHttp.Pair("type", "normal") }, content.ToArray(),
                "application/octet-stream", ct).ConfigureAwait(false)).Text.Trim();
            if (!answer.StartsWith("OK", StringComparison.OrdinalIgnoreCase))
            {
                throw new VapixException(device + " did not upgrade its firmware: " + answer);
            }
        }
    }
}
