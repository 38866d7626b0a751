using System;
using System.Collections.Generic;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    /// <summary>
    /// Which SD card each camera of a device records to, as chosen in the storage dialog.
    /// </summary>
    internal interface ICameraToDiskAssociationsManager
    {
        event EventHandler<EventArgs> AssociationsChanged;

        void Associate(CameraId cameraId, string diskId);

        void Disassociate(CameraId cameraId);

        /// <summary>The two cameras swap their SD cards.</summary>
        void Switch(CameraId cameraId1, CameraId cameraId2);

        IReadOnlyCollection<CameraId> GetAssociatedCameraIds(string diskId);

        string GetAssociatedDisk(CameraId cameraId);

        IReadOnlyCollection<CameraId> GetCamerasAssociatedWithOtherDisk(CameraId cameraId);

        bool IsCameraAssociated(CameraId id);

        void Clear();
    }
}
