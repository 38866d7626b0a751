using System;
using System.Collections.Generic;
using System.Linq;
using Telvonex.Core.Logging;
using CameraCompanion.Devices.Parameters.Private;
using CameraCompanion.LiveView.Thumbnails;
using CameraCompanion.Recordings;
using CameraCompanion.Components.Configuration.Cameras;
using Common.DependencyInjection;
using Telvonex.UI.UIDispatcher;

namespace CameraCompanion.Cameras.CameraServiceChanges.Private
{
    /// <summary>
    /// Hands each change to the current site's camera list on to the camera lists of the workspaces (the live view's
    /// camera list, and the recordings workspace's and the camera settings page's on the UI thread, where their view
    /// models are made and live; they are taken from the container there, as a process without a UI cannot make them)
    /// and to the cache of the cameras' parameters.
    /// </summary>
    internal class CameraChanged : ICameraChanged
    {
        private readonly ILiveCamerasService liveCamerasService;
        private readonly Lazy<DeviceParametersCache> parametersCache;
        private readonly IDispatcherService dispatcherService;

        public CameraChanged(ILiveCamerasService liveCamerasService, Lazy<DeviceParametersCache> parametersCache,
            IDispatcherService dispatcherService)
        {
            this.liveCamerasService = liveCamerasService;
            this.parametersCache = parametersCache;
            this.dispatcherService = dispatcherService;
        }

        public void Added(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras added: {0}", cameras.Count());
            parametersCache.Value.AddCameras(cameras);
            liveCamerasService.AddCameras(cameras.ToList());
            var added = cameras.ToList();
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                Recordings.AddCameras(added);
                CameraSettings.AddCameras(added);
            });
        }

        public void Removed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras removed: {0}", cameras.Count());
            parametersCache.Value.RemoveCameras(cameras);
            liveCamerasService.RemoveCameras(cameras.ToList());
            var removed = cameras.ToList();
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                Recordings.RemoveCameras(removed);
                CameraSettings.RemoveCameras(removed);
            });
        }

        public void Changed(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras changed: {0}", cameras.Count());
            parametersCache.Value.RemoveCameras(cameras);
            parametersCache.Value.AddCameras(cameras);
            liveCamerasService.UpdateCameras(cameras.ToList());
            var changed = cameras.ToList();
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                Recordings.UpdateCameras(changed);
                CameraSettings.UpdateCameras(changed);
            });
        }

        public void Reordered(IEnumerable<Camera> cameras)
        {
            Log.Info("Cameras reordered: {0}", cameras.Count());
            liveCamerasService.ReorderCameras(cameras.ToList());
            var reordered = cameras.ToList();
            dispatcherService.BeginDispatchOnUIThread(() =>
            {
                Recordings.ReorderCameras(reordered);
                CameraSettings.ReorderCameras(reordered);
            });
        }

        private static IRecordingsControlViewModel Recordings
        {
            get { return ServiceResolver.Resolve<IRecordingsControlViewModel>(); }
        }

        private static ICameraSettingsControlViewModel CameraSettings
        {
            get { return ServiceResolver.Resolve<ICameraSettingsControlViewModel>(); }
        }
    }
}
