using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.LiveView.Thumbnails;

namespace CameraCompanion.Cameras.CameraServiceChanges.Private
{
    /// <summary>
    /// Hands each change to the current site's camera list on to the camera lists of the workspaces (the live view's
    /// camera list) and to the cache of the cameras' parameters.
    /// </summary>
    internal class CameraChanged : ICameraChanged
    {
        private readonly ILiveCamerasService liveCamerasService;
        private readonly Lazy<DeviceParametersCache> parametersCache;

        public CameraChanged(ILiveCamerasService liveCamerasService, Lazy<DeviceParametersCache> parametersCache)
        {
            this.liveCamerasService = liveCamerasService;
            this.parametersCache = parametersCache;
        }

        public void Added(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras added: {0}", cameras.Count());
            parametersCache.Value.AddCameras(cameras);
            liveCamerasService.AddCameras(cameras.ToList());
        }

        public void Removed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras removed: {0}", cameras.Count());
            parametersCache.Value.RemoveCameras(cameras);
            liveCamerasService.RemoveCameras(cameras.ToList());
        }

        public void Changed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras changed: {0}", cameras.Count());
            parametersCache.Value.RemoveCameras(cameras);
            parametersCache.Value.AddCameras(cameras);
            liveCamerasService.UpdateCameras(cameras.ToList());
        }

        public void Reordered(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras reordered: {0}", cameras.Count());
            liveCamerasService.ReorderCameras(cameras.ToList());
        }
    }
}
