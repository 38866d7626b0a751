/*
 * Converts between the persisted camera form and the runtime Camera. Composing looks up connection
 * info by serial number and prefers its address and port. It falls back to the stored values when
 * no info is found, and attaches a credential built from the current user name and the password
 * service. Decomposing only wraps the Camera in a StoredCamera.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.Password;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Cameras.Private
{
    // Decomposes and composes cameras from stored format, to include the port, address and credentials.

    internal class CameraListComposer : ICameraListComposer
    {
        private readonly ICurrentUserService currentUserService;
        private readonly IConnectionInfoService connectionInfoService;
        private readonly IPasswordService passwordService;

        public CameraListComposer(ICurrentUserService currentUserService, IConnectionInfoService connectionInfoService, IPasswordService passwordService)
        {
            this.currentUserService = currentUserService;
            this.connectionInfoService = connectionInfoService;
            this.passwordService = passwordService;
        }

        public IList<Camera> ComposeCameraList(IEnumerable<StoredCamera> rawCameras)
        {
            return rawCameras.Select(ComposeCamera).ToList();
        }

        public IList<StoredCamera> DecomposeCameraList(IEnumerable<Camera> cameras)
        {
            return cameras.Select(DecomposeCamera).ToList();
        }

        public StoredCamera DecomposeCamera(Camera camera)
        {
            return new StoredCamera(camera);
        }

        public Camera ComposeCamera(StoredCamera rawCamera)
        {
            // When no connection info exists for the serial, camInfo is null and both the stored
            // address and the stored port are used.
            ConnectionInfo camInfo = connectionInfoService.GetConnectionInfo(rawCamera.SerialNumber);
            return new Camera(
                rawCamera.Id,
                rawCamera.Name,
                camInfo?.Address ?? rawCamera.Address,
                camInfo?.Port ?? rawCamera.Port,
                rawCamera.SerialNumber,
                new NetworkCredential(currentUserService.CurrentUserName, passwordService.Password),
                rawCamera.VideoSourceIndex);
        }
    }
}
