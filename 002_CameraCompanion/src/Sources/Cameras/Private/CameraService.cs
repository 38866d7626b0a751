/*
 * Keeps the camera list in a settings store and exposes it only while logged in. A composer
 * converts between Camera objects and their stored form in both directions. Each change is written
 * through the settings service, the stored result is recomposed, and cameraChanged announces it,
 * but only while logged in and when the list is not empty. Setting IsLoggedIn to a new value
 * announces the whole stored list as added on login or removed on logout. syncRoot guards the
 * login flag and list composition, and every notification is raised outside the lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;

namespace CameraCompanion.Cameras.Private
{
    internal class CameraService : ICameraService
    {
        /// <summary>
        /// Receives Added, Removed, Changed and Reordered notifications for the camera list.
        /// </summary>
        private readonly CameraServiceChanges.ICameraChanged cameraChanged;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICameraListComposer cameraListComposer;

        private bool isLoggedIn;
        private readonly object syncRoot = new object();

        public CameraService(
            CameraServiceChanges.ICameraChanged cameraChanged,
            ICameraListSettingService cameraListSettingService,
            ICameraListComposer cameraListComposer)
        {
            this.cameraListSettingService = cameraListSettingService;
            this.cameraListComposer = cameraListComposer;
            this.cameraChanged = cameraChanged;
        }

        public bool IsLoggedIn
        {
            get { lock (syncRoot) { return this.isLoggedIn; } }
            set
            {
                // Stays null unless the flag really changes, so setting the same value twice
                // raises no notification.
                IList<Camera> cameras = null;
                lock (syncRoot)
                {
                    if (isLoggedIn != value)
                    {
                        isLoggedIn = value;
                        // The list is composed inside the lock, so it is the snapshot taken at the
                        // moment the flag flips.
                        cameras = cameraListComposer.ComposeCameraList(this.cameraListSettingService.Cameras);
                    }
                }

                // Notifications are raised after the lock is released, so handlers run without
                // holding syncRoot.
                if (cameras != null && cameras.Any())
                {
                    // A login announces every stored camera as added. A logout announces the same
                    // composed list as removed.
                    if (isLoggedIn)
                    {
                        this.cameraChanged.Added(cameras);
                        return;
                    }

                    this.cameraChanged.Removed(cameras);
                }
            }
        }

        public IReadOnlyCollection<Camera> Cameras
        {
            get
            {
                lock (syncRoot)
                {
                    // A fresh list is composed on every read. While logged out, a new empty
                    // collection is returned.
                    return this.isLoggedIn ?
                        new ReadOnlyCollection<Camera>(this.cameraListComposer.ComposeCameraList(this.cameraListSettingService.Cameras)) :
                        EmptyCameraList();
                }
            }
        }

        public Camera TryGetCamera(CameraId id)
        {
            // Returns null when no camera has the id, including every lookup made while logged
            // out, because Cameras is then empty.
            return Cameras.FirstOrDefault(camera => camera.Id == id);
        }

        public void AddRange(IEnumerable<Camera> cameras)
        {
            // Count() enumerates the sequence once for the log, and the composer enumerates it
            // again, so a lazy sequence is evaluated twice.
            Log.Info("Adding {0} cameras", cameras.Count());

            // The settings service returns the entries it actually stored. Those entries, not the
            // caller's input, are composed and announced.
            var storedCameras = cameraListSettingService.AddRange(
                cameraListComposer.DecomposeCameraList(cameras));

            NotifyAdded(cameraListComposer.ComposeCameraList(storedCameras));
        }

        public void Remove(CameraId id)
        {
            RemoveRange(new[] { id });
        }

        public void ChangeName(CameraId id, string name)
        {
            var camera = TryGetCamera(id);
            if (camera != null)
            {
                var storedCamera = this.cameraListSettingService.RenameCamera(
                    this.cameraListComposer.DecomposeCamera(camera), name);
             
                // A null result means the store did not rename the camera. That case falls through
                // to the warning below.
                if (storedCamera != null)
                {
                    this.cameraChanged.Changed(new[] { this.cameraListComposer.ComposeCamera(storedCamera) });
                    return;
                }
            }

            // Reached when the camera is not found, which always happens while logged out, or when
            // the store returned nothing.
            Log.Warn("Changing name failed for camera {0}", id);
        }

        public void RemoveRange(IEnumerable<CameraId> ids)
        {
            Log.Info("Removing {0} cameras", ids.Count());

            // The removal notice lists the cameras the store returned for these ids, not the ids
            // themselves.
            NotifyRemoved(
                this.cameraListComposer.ComposeCameraList(
                    this.cameraListSettingService.RemoveRange(ids)).ToList());
        }

        public void ChangePassword(CameraId id, string newPassword)
        {
            // Looked up through Cameras, so while logged out this always takes the else branch.
            var camera = Cameras.FirstOrDefault(c => c.Id == id);
            if (camera != null)
            {
                camera.Credentials.Password = newPassword;
                NotifyChanged(new List<Camera> { camera });
            }
            else
            {
                Log.Info("Camera with id {0} not found.", id);
            }
        }

        public void ReorderCameras(IEnumerable<Camera> cameras)
        {
            this.cameraListSettingService.ReorderCameras(
                this.cameraListComposer.DecomposeCameraList(cameras));

            // Notifies with the caller's sequence as given, not a list re-read from the store.
            NotifyReordered(cameras);
        }

        private void NotifyReordered(IEnumerable<Camera> cameras)
        {
            // The notify helpers drop events while logged out or for empty lists, matching the
            // empty list Cameras returns then.
            if (this.isLoggedIn && cameras.Any())
            {
                this.cameraChanged.Reordered(cameras);
            }
        }

        private void NotifyRemoved(IList<Camera> cameras)
        {
            if (this.isLoggedIn && cameras.Any())
            {
                this.cameraChanged.Removed(cameras);
            }
        }

        private static ReadOnlyCollection<Camera> EmptyCameraList()
        {
            return new ReadOnlyCollection<Camera>(new List<Camera>());
        }

        private void NotifyAdded(IList<Camera> cameras)
        {
            if (this.isLoggedIn && cameras.Any())
            {
                this.cameraChanged.Added(cameras);
            }
        }

        private void NotifyChanged(IList<Camera> cameras)
        {
            if (this.isLoggedIn && cameras.Any())
            {
                this.cameraChanged.Changed(cameras);
            }
        }
    }
}
