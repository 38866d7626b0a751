/*
 * Keeps the persisted camera list in a settings value and adds, removes, renames and reorders
 * cameras in it. Each change locks syncRoot, copies the current list, edits the copy and assigns
 * it back to cameraListSetting.Value, which persists it. Reads convert stored entries into
 * StoredCamera snapshots. Adding skips cameras whose serial number and video source index are
 * already stored, and throws if an id is already present. Reordering replaces the whole list and
 * swaps remote addresses for local ones taken from the internet site settings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Settings;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.RemoteAccess;
using telvonex = Telvonex.Core.Logging;

namespace CameraCompanion.Cameras.Private
{
    internal class CameraListSettingService : ICameraListSettingService
    {
        private readonly ICameraListSetting cameraListSetting;
        private readonly ICamerasPerSiteLimitService camerasPerSiteLimitService;
        private readonly IInternetSiteSetting internetSiteSetting;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        /// <summary>
        /// Held around each write of cameraListSetting.Value and the read that precedes it, so two
        /// edits cannot start from the same copy and lose one change.
        /// </summary>
        private readonly object syncRoot = new object();

        public CameraListSettingService(ICameraListSetting cameraListSetting, ICamerasPerSiteLimitService camerasPerSiteLimitService, IInternetSiteSetting internetSiteSetting, IRemoteAccessInformationService remoteAccessInformationService)
        {
            this.cameraListSetting = cameraListSetting;
            this.camerasPerSiteLimitService = camerasPerSiteLimitService;
            this.internetSiteSetting = internetSiteSetting;
            this.remoteAccessInformationService = remoteAccessInformationService;
        }

        public ReadOnlyCollection<StoredCamera> Cameras
        {
            get
            {
                lock (syncRoot)
                    return cameraListSetting.Value.List.Select(CreateStoredCamera).ToList().AsReadOnly();
            }
        }

        public ReadOnlyCollection<StoredCamera> AddRange(IList<StoredCamera> cameras)
        {
            IList<StoredCamera> uniqueCameras;

            lock (syncRoot)
            {
                // Counts the existing cameras plus all incoming ones before duplicates are
                // removed, and only logs a warning; the add still goes ahead.
                if (camerasPerSiteLimitService.CameraLimitExceeded(cameraListSetting.Value.List.Count + cameras.Count()))
                {
                    telvonex::Log.Warn($"Number of cameras ({cameraListSetting.Value.List.Count + cameras.Count()}) exceeds the application camera limit ({camerasPerSiteLimitService.DefaultCameraLimit}).");
                }

                // Duplicates are checked only against stored cameras, by serial number plus video
                // source index; two identical entries in the same batch both pass.
                uniqueCameras = GetUniqueCameras(cameras);

                foreach (StoredCamera camera in uniqueCameras)
                {
                    telvonex::Log.Info($"Adding camera: {camera}");
                    // The throw happens before the list is written, so a duplicate id leaves the
                    // setting unchanged.
                    ThrowIfCameraExists(camera);                    
                }

                SerializableList<CameraSerializable> list = GetCameraListForSafeAdd();                
                list.List.AddRange(uniqueCameras.Select(CreateCameraSerializable));
                cameraListSetting.Value = list;
            }

            // Lists only the cameras actually added; for example, three incoming cameras of which
            // one matches a stored serial and index return two.
            return uniqueCameras.ToList().AsReadOnly();
        }

        public bool RemoveCamera(CameraId id)
        {
            // True when at least one camera was removed.
            return RemoveRange(new[] {id}).Any();
        }

        public ReadOnlyCollection<StoredCamera> RemoveRange(IEnumerable<CameraId> ids)
        {
            IList<StoredCamera> camerasToBeRemoved;

            lock (syncRoot)
            {
                var list = GetCameraListForSafeAdd();

                // ids is enumerated once per stored camera and again below, so it must be
                // re-enumerable.
                camerasToBeRemoved = list.List.Select(CreateStoredCamera).ToList().FindAll(camera => ids.Contains(camera.Id));

                // Unknown or repeated ids make the counts differ; for example, ids {A, B} with
                // only A stored logs the warning and returns A alone.
                if (ids.Count() != camerasToBeRemoved.Count)
                {
                    telvonex::Log.Warn("Not all specified ids could be removed.");
                }

                foreach (CameraSerializable camToRemove in camerasToBeRemoved.Select(CreateCameraSerializable))
                {
                    telvonex::Log.Info($"Removing camera: {camToRemove}");

                    // A failed removal also drops the camera from the result, so the returned
                    // collection reports only cameras that left the list.
                    if (!list.List.Remove(list.List.First(camera => camera.Id == camToRemove.Id)))
                    {
                        telvonex::Log.Warn($"Camera could not be removed. Id: {camToRemove.Id}");
                        camerasToBeRemoved.Remove(camerasToBeRemoved.First(c => c.Id == camToRemove.Id));
                    }
                }
                
                // The copy is assigned back even when nothing matched.
                cameraListSetting.Value = list;
            }

            return new ReadOnlyCollection<StoredCamera>(camerasToBeRemoved);
        }

        public StoredCamera RenameCamera(StoredCamera camera, string name)
        {
            telvonex::Log.Info($"Changing name for camera {camera.Id} from {camera.Name} to {name}.");
            int camIndex;
            lock (syncRoot)
            {
                var camList = GetCameraListForSafeAdd();

                // Lookup is by Id only; when no stored camera has that Id, null is returned and
                // nothing is written.
                camIndex = camList.List.FindIndex(c => c.Id == camera.Id);
                if (camIndex < 0)
                {
                    telvonex::Log.Warn("Could not find camera to rename.");
                    return null;
                }

                CameraSerializable renamedCam = camList.List[camIndex];
                renamedCam.Name = name;
                // The edited element is written back into the copy, and the copy is assigned to
                // the setting to persist the new name.
                camList.List[camIndex] = renamedCam;
                cameraListSetting.Value = camList;
            }
            return CreateStoredCamera(cameraListSetting.Value.List[camIndex]);                        
        }

        public void ReorderCameras(IList<StoredCamera> cameras)
        {
            telvonex::Log.Info("Reorder cameras.");
            lock (syncRoot)
            {
                // The given list becomes the whole stored list, in its order; stored cameras left
                // out of it are no longer kept.
                var reorderedCameraList = new SerializableList<CameraSerializable>();
                reorderedCameraList.List.AddRange(cameras.Select(CreateCameraSerializable));

                // Check each camera to see if it was changed to a remote address
                // If so replace the address with the local address found in the site settings
                reorderedCameraList.List.ForEach((c) => {
                    if (!remoteAccessInformationService.IsRemote(c.Address)) return;
                    
                    // Matches by serial number and takes the local address from ManualAddress;
                    // when no site entry matches, the remote address is kept.
                    InternetCameraSerializable internetCameraSerializable = internetSiteSetting.Value.Cameras.List.FirstOrDefault(cam => cam.SerialNumber == c.SerialNumber);
                    if (internetCameraSerializable == null)
                    {
                        telvonex::Log.Warn($"Camera had remote address, but no local address was found in site settings. {c.SerialNumber}");
                        return;
                    }
                    c.Address = internetCameraSerializable.ManualAddress;
                });

                cameraListSetting.Value = reorderedCameraList;
            }
        }
        
        private IList<StoredCamera> GetUniqueCameras(IEnumerable<StoredCamera> cameras)
        {
            // For example, a stored camera with serial S at index 0 filters out an incoming S at
            // index 0, but not S at index 1.
            return cameras.Where(newCamera => !cameraListSetting.Value.List.Any(existingCamera => existingCamera.SerialNumber == newCamera.SerialNumber && existingCamera.VideoSourceIndex == newCamera.VideoSourceIndex)).ToList();
        }

        /// <summary>
        /// Creates a copy of the camera list which can be safely added to.
        /// Assigning the copy back to the setting persists the changes.
        /// </summary>
        private SerializableList<CameraSerializable> GetCameraListForSafeAdd()
        {
            // Copy the current items in the camera list
            var cameraList = new SerializableList<CameraSerializable>
            {
                List = new List<CameraSerializable>()
            };

            foreach (CameraSerializable cameraSerializable in cameraListSetting.Value.List)
            {
                cameraList.List.Add(cameraSerializable);
            }

            return cameraList;
        }

        private void ThrowIfCameraExists(StoredCamera camera)
        {
            // Compares ids against the stored list only, not against the other incoming cameras.
            if (cameraListSetting.Value.List.Any(cam => cam.Id == camera.Id))
            {
                throw new InvalidOperationException("Camera id already exists.");                
            }
        }
        
        private static StoredCamera CreateStoredCamera(CameraSerializable camera)
        {
            return new StoredCamera(camera);
        }

        private static CameraSerializable CreateCameraSerializable(StoredCamera camera)
        {
            // Only these six fields are written into the stored entry.
            return new CameraSerializable()
            {
                Address = camera.Address,
                Id = camera.Id,
                Name = camera.Name,
                Port = camera.Port,
                SerialNumber = camera.SerialNumber,
                VideoSourceIndex = camera.VideoSourceIndex
            };
        }
    }
}
