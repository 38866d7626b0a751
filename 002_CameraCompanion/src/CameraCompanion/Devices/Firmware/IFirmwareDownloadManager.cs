using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Web.Firmware;
using Telvonex.Web.Net;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Devices.Firmware
{
    public interface IFirmwareDownloadManager
    {
        /// <summary>Downloads the firmware file once into the local firmware folder (a second caller waits for the same download).</summary>
        Task DownloadFirmwareAsync(TokenCredentials credentials, FirmwareInfo firmwareInfo, string modelName, Action<DownloadTaskProgress> downloadProgress, CancellationToken ct);

        /// <summary>The downloaded firmware file.</summary>
        Stream GetFirmwareStream(FirmwareInfo firmwareInfo, string modelName);

        /// <summary>Removes the model's older and partly downloaded firmware files.</summary>
        Task RemoveFirmwareFilesAsync(string modelName, FirmwareVersion latestVersion);
    }
}
