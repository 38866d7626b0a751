/*
 * Carries the choices for one removal: whether to stop recordings, whether to remove previous
 * recordings, and which NAS to clean up.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.RemoveCameras
{
    using CameraCompanion.Devices.Storage.NetworkAttachedStorage;

    public class RemoveCameraOptions
    {
        public RemoveCameraOptions(bool isStoppingRecordings, bool removePreviousRecordings, CameraNasInfo cameraNasInfo)
        {
            this.IsStoppingRecordings = isStoppingRecordings;
            this.RemovePreviousRecordings = removePreviousRecordings;
            this.CameraNasInfo = cameraNasInfo;
        }

        public bool IsStoppingRecordings { get; private set; }

        public bool RemovePreviousRecordings { get; private set; }

        /// <summary>
        /// Read by the decorator only when RemovePreviousRecordings is true.
        /// </summary>
        public CameraNasInfo CameraNasInfo { get; private set; }
    }
}
