/*
 * Holds one volume's id with its free and total sizes. The sizes are not validated, and the parser
 * passes -1 for whichever size a response does not supply.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using Telvonex.Core.Contracts;

    public class VolumeInfo
    {
        public VolumeInfo(string volumeId, int freeSizeMB, int totalSizeMB)
        {
            Parameter.RequiresNotNullOrWhiteSpace(volumeId);

            VolumeId = volumeId;
            FreeSizeMB = freeSizeMB;
            TotalSizeMB = totalSizeMB;
        }

        public string VolumeId { get; private set; }

        public int FreeSizeMB { get; private set; }

        public int TotalSizeMB { get; private set; }
    }
}
