using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// A place for a camera on an SD card: a camera that records there, or an empty slot.
    /// </summary>
    internal interface ISDCardSlot
    {
        /// <summary>Whether a camera may be put in the slot now.</summary>
        bool IsInsertionAllowed { get; set; }

        string DiskId { get; }

        /// <summary>Puts the camera in the slot.</summary>
        void AssociateCamera(CameraId newCameraId);
    }
}
