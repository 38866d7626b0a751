/*
 * Holds a share's name and the volume it lives on, both required non-blank, as read from a
 * share-property response.
 */
namespace CameraCompanion.Devices.Storage.NetworkAttachedStorage.Api
{
    using Telvonex.Core.Contracts;

    public class ShareInfo
    {
        public ShareInfo(string name, string volumeId)
        {
            // The volume id is checked before the name, so a response with both blank fails on the
            // volume first.
            Parameter.RequiresNotNullOrWhiteSpace(volumeId);
            Parameter.RequiresNotNullOrWhiteSpace(name);

            Name = name;
            VolumeId = volumeId;
        }

        public string Name { get; private set; }

        public string VolumeId { get; private set; }
    }
}
