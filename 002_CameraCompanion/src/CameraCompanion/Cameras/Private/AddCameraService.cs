/*
 * Registers newly found cameras: it first stores each camera's connection info by serial number,
 * then adds the cameras themselves. The async variant afterwards synchronizes the current internet
 * site.
 */
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.InternetSites;
using System;
using telvonex = Telvonex.Core.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Web;

namespace CameraCompanion.Cameras.Private
{
    internal class AddCameraService : IAddCameraService
    {
        private readonly IConnectionInfoService connectionInfoService;
        private readonly ICameraService cameraService;
        private readonly IInternetSiteSyncService internetSiteSyncService;

        public AddCameraService(IConnectionInfoService connectionInfoService, ICameraService cameraService, IInternetSiteSyncService internetSiteSyncService)
        {
            this.connectionInfoService = connectionInfoService;
            this.cameraService = cameraService;
            this.internetSiteSyncService = internetSiteSyncService;
        }

        public void AddCameras(IEnumerable<AddableCamera> cameras)
        {
            // Each Select enumerates cameras separately and lazily, so the input must yield the
            // same items every time it is enumerated.
            IEnumerable<DeviceConnectionInfo> connectionInfoCollection = cameras.Select(cam => new DeviceConnectionInfo(cam.SerialNumber, cam.Address, cam.Port));
            connectionInfoService.UpdateConnectionInfo(connectionInfoCollection);
            IEnumerable<Camera> camerasToAdd = cameras.Select(c => c.ToCameraWithLocalAddress());
            cameraService.AddRange(camerasToAdd);
        }

        public async Task AddCamerasAndUpdateInternetSiteAsync(IEnumerable<AddableCamera> cameras)
        {
            // Cameras are added before the sync starts, so a failed sync leaves them added.
            AddCameras(cameras);

            try
            {
                await internetSiteSyncService.SynchronizeCurrentSiteAsync(true, System.Threading.CancellationToken.None);
            }
            catch (TelvonexWebException exception)
            {
                telvonex::Log.Warn($"An error occurred with the request to SolmeBex. {exception}");
            }
        }
    }
}
