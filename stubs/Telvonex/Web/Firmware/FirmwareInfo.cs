// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Firmware): one firmware file the firmware service offers.
namespace Telvonex.Web.Firmware
{
    public class FirmwareInfo
    {
        public FirmwareInfo(FirmwareVersion version, string downloadFirmwarePath)
        {
            Version = version;
            DownloadFirmwarePath = downloadFirmwarePath;
        }

        public FirmwareVersion Version { get; private set; }

        /// <summary>Where the firmware service serves the file (what <see cref="IFirmwareService.DownloadFirmwareAsync"/> fetches).</summary>
        public string DownloadFirmwarePath { get; private set; }
    }
}
