using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Logging;
using CameraCompanion.LiveView.Thumbnails;

namespace CameraCompanion.Cameras.CameraServiceChanges.Private
{
    /// <summary>
    /// Hands each change to the current site's camera list on to the camera lists of the workspaces: the live view's
    /// camera list.
    /// </summary>
    internal class CameraChanged : ICameraChanged
    {
        private readonly ILiveCamerasService liveCamerasService;

        public CameraChanged(ILiveCamerasService liveCamerasService)
        {
            this.liveCamerasService = liveCamerasService;
        }

        public void Added(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras added: {0}", cameras.Count());
            liveCamerasService.AddCameras(cameras.ToList());
        }

        public void Removed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras removed: {0}", cameras.Count());
            liveCamerasService.RemoveCameras(cameras.ToList());
        }

        public void Changed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras changed: {0}", cameras.Count());
            liveCamerasService.UpdateCameras(cameras.ToList());
        }

        public void Reordered(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras reordered: {0}", cameras.Count());
            liveCamerasService.ReorderCameras(cameras.ToList());
        }
    }
}
