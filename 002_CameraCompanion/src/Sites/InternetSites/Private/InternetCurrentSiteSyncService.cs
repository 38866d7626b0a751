/*
 * Keeps the signed-in user's current site and its camera list in step with the matching SolmeBex
 * site. SynchronizeSiteAsync reads the stored copy of the SolmeBex site and fetches the remote
 * one. It pushes the local site up only when the local copy carries edits and the server's version
 * has not moved since the last sync; in every other case it pulls the remote site down. A pull
 * stores the remote site, renames the current site if needed, then removes, renames, adds and
 * reorders local cameras in that order. Cameras on both sides are matched by the pair of serial
 * number and video source index, and each camera step raises a change event only while the camera
 * service reports a login.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using CameraCompanion.Cameras;
using CameraCompanion.Cameras.CameraServiceChanges;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.SignIn.OAuth;
using Telvonex.Web;
using Telvonex.Web.OAuth;

namespace CameraCompanion.Sites.InternetSites.Private
{
    internal class InternetCurrentSiteSyncService : IInternetCurrentSiteSyncService
    {
        private readonly ICameraChanged cameraChanged;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly ICameraService cameraService;
        private readonly ICameraListComposer cameraListComposer;
        private readonly IConnectionInfoService connectionInfoService;
        private readonly IInternetSiteService internetSiteService;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly ISiteListSettingService siteListSettingService;
        private readonly ITokenCredentialsService tokenCredentialsService;

        public InternetCurrentSiteSyncService(
            ICameraChanged cameraChanged, 
            ICameraListSettingService cameraListSettingService,
            ICameraService cameraService,
            ICameraListComposer cameraListComposer,
            IConnectionInfoService connectionInfoService,
            IInternetSiteService internetSiteService,
            IInternetSiteSettingService internetSiteSettingService,
            ISiteListSettingService siteListSettingService,
            ITokenCredentialsService tokenCredentialsService)
        {
            this.cameraChanged = cameraChanged;
            this.cameraListComposer = cameraListComposer;
            this.connectionInfoService = connectionInfoService;
            this.internetSiteService = internetSiteService;
            this.internetSiteSettingService = internetSiteSettingService;
            this.siteListSettingService = siteListSettingService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.cameraListSettingService = cameraListSettingService;
            this.cameraService = cameraService;
        }

        /// <summary>
        /// Example: stored copy Version 5, LocalVersion 6, server Version 5 gives a push; server
        /// Version 7 gives a pull, so the remote site wins over local edits whenever both sides
        /// changed. With no stored copy the remote site is always pulled.
        /// </summary>
        public async Task SynchronizeSiteAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Parameter.RequiresNotNull(credentials);
            var currentSite = siteListSettingService.CurrentSite;
            Log.Info("Synchronize current site. {0}", currentSite);

            var localInternetSite = internetSiteSettingService.GetInternetSite();
            var internetSite = await internetSiteService.GetSiteAsync(currentSite, credentials, ct);
            if (localInternetSite != null && IsLocalSiteChanged(localInternetSite) && !SolmeBexChanged(localInternetSite, internetSite))
            {
                await UpdateInternetSiteAsync(credentials, ct);
            }
            else
            {
                SynchronizeCurrentSite(currentSite, internetSite);
            }
        }

        /// <summary>
        /// Offline variant that replays the stored copy of the SolmeBex site onto the current site
        /// without any request; it does nothing when no copy has been stored.
        /// </summary>
        public void SynchronizeSiteWithLocalInternetSettings()
        {
            var currentSite = siteListSettingService.CurrentSite;
            Log.Info("Synchronize current site with local copy of internet site settings. {0}", currentSite);

            var localInternetSite = internetSiteSettingService.GetInternetSite();
            if (localInternetSite != null)
            {
                SynchronizeCurrentSite(currentSite, localInternetSite);
            }
        }

        /// <summary>
        /// True when the server's version differs from the version recorded at the last sync,
        /// meaning someone else changed the site remotely.
        /// </summary>
        private static bool SolmeBexChanged(InternetSite localInternetSite, InternetSite internetSite)
        {
            return localInternetSite.Version != internetSite.Version;
        }

        /// <summary>
        /// LocalVersion moving away from the recorded Version marks edits made on this device that
        /// have not been uploaded yet.
        /// </summary>
        private static bool IsLocalSiteChanged(InternetSite localInternetSite)
        {
            return localInternetSite.LocalVersion != localInternetSite.Version;
        }

        /// <summary>
        /// Applies a SolmeBex site onto the local current site and its cameras, recording its id
        /// and version first.
        /// </summary>
        private void SynchronizeCurrentSite(Site currentSite, InternetSite internetSite)
        {
            Log.Info("Update current site {0} with data from SolmeBex: {1}", currentSite, internetSite);

            SetInternetSiteSettings(internetSite);

            if (currentSite.Name != internetSite.Name)
            {
                siteListSettingService.RenameSite(currentSite.Id, internetSite.Name);
            }

            // Removal runs first and addition before reordering, so that ReorderCameras finds
            // every remote camera already present in the local list and keeps the stored entries
            // rather than building new ones.
            RemoveCameras(internetSite.Cameras);
            UpdateCameras(internetSite.Cameras);
            AddNewCameras(internetSite.Cameras);
            ReorderCameras(internetSite);
        }

        /// <summary>
        /// Records the SolmeBex id and version on the current site entry and stores the whole site
        /// as the local copy that later syncs compare against.
        /// </summary>
        private void SetInternetSiteSettings(InternetSite internetSite)
        {
            siteListSettingService.SetInternetSiteInfo(siteListSettingService.CurrentSite.Id, internetSite.Id, internetSite.Version);
            internetSiteSettingService.SetInternetSite(internetSite);
        }

        /// <summary>
        /// Uploads the current site with its local cameras, then reads the site back so the stored
        /// id and version reflect what the server now holds.
        /// </summary>
        private async Task UpdateInternetSiteAsync(TokenCredentials credentials, CancellationToken ct)
        {
            Log.Info("Update SolmeBex site with current site: {0}", siteListSettingService.CurrentSite);
            // If either request fails, SetInternetSiteSettings is not reached, so the stored copy
            // keeps its old versions and still counts as locally changed.
            try
            {
                await internetSiteService.ReplaceSiteAsync(siteListSettingService.CurrentSite, cameraListSettingService.Cameras, credentials, ct);
                var site = await internetSiteService.GetSiteAsync(siteListSettingService.CurrentSite, credentials, ct);
                SetInternetSiteSettings(site);
            }
            catch (InvalidCredentialsWebException e)
            {
                Log.Warn("The token credentials are invalid. Could not update site: {0}", e);

                // Credentials the server rejects are discarded rather than reused; other web
                // errors are only logged and swallowed.
                tokenCredentialsService.RemoveCredentials();
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("An error occurred with the request to SolmeBex. Could not update site: {0}", e);
            }
        }

        /// <summary>
        /// Renames local cameras whose serial number and video source match a remote camera but
        /// whose name differs; cameras already sharing the remote name are not matched, so they are
        /// neither renamed nor reported.
        /// </summary>
        private void UpdateCameras(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                var storedCamerasUpdated = new List<StoredCamera>();

                foreach (InternetCamera camera in internetCameras)
                {
                    var localCamera = localCameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber && c.VideoSourceIndex == camera.VideoSource && c.Name != camera.Name);
                    if (localCamera != null)
                    {
                        Log.Info("Rename camera: {0}: port{1}", localCamera.SerialNumber, localCamera.VideoSourceIndex);
                        var updatedCamera = cameraListSettingService.RenameCamera(localCamera, camera.Name);
                        storedCamerasUpdated.Add(updatedCamera);
                    }
                }

                // The Changed event lists only the cameras actually renamed, using the entries
                // returned by RenameCamera.
                if (storedCamerasUpdated.Any() && cameraService.IsLoggedIn)
                {
                    cameraChanged.Changed(cameraListComposer.ComposeCameraList(storedCamerasUpdated));
                }
            }
        }

        /// <summary>
        /// Deletes every local camera whose serial number and video source pair is absent from the
        /// remote list, by stored Id.
        /// </summary>
        private void RemoveCameras(IEnumerable<InternetCamera> internetCameras)
        {
            var localCameras = cameraListSettingService.Cameras;
            if (localCameras.Any())
            {
                var storedCamerasRemoved = localCameras
                    .Where(localCamera => !internetCameras.Any(internetCamera => internetCamera.SerialNumber == localCamera.SerialNumber &&
                                                                                 internetCamera.VideoSource == localCamera.VideoSourceIndex)).ToList();

                if (storedCamerasRemoved.Any())
                {
                    var camerasString = string.Join(",", storedCamerasRemoved.Select(c => c.SerialNumber + " source: " + c.VideoSourceIndex));
                    Log.Info("Remove cameras: {0}", camerasString);
                    cameraListSettingService.RemoveRange(storedCamerasRemoved.Select(camera => camera.Id));

                    if (cameraService.IsLoggedIn)
                    {
                        cameraChanged.Removed(cameraListComposer.ComposeCameraList(storedCamerasRemoved));
                    }
                }
            }
        }

        private void AddNewCameras(IEnumerable<InternetCamera> internetCameras)
        {
            // The local list is read inside the predicate, so it reflects the removals and renames
            // already applied in this pass.
            var camerasAdded = internetCameras.Where(internetCamera => !cameraListSettingService.Cameras
                                                                      .Any(c => c.SerialNumber == internetCamera.SerialNumber &&
                                                                                c.VideoSourceIndex == internetCamera.VideoSource)).ToList();

            if (camerasAdded.Any())
            {
                Log.Info("Adding new cameras: {0}", string.Join(",", camerasAdded.Select(c => c.SerialNumber + " source: " + c.VideoSource)));
                // New stored entries are built from the remote cameras, and the entries returned
                // by AddRange are the ones given connection info and reported.
                var storedCamerasAdded = cameraListSettingService.AddRange(camerasAdded.Select(cameras => new StoredCamera(cameras)).ToList());
                AddNewDeviceConnections(storedCamerasAdded);

                if (cameraService.IsLoggedIn)
                {
                    cameraChanged.Added(cameraListComposer.ComposeCameraList(storedCamerasAdded));
                }
            }
        }

        /// <summary>
        /// Creates connection info from a camera's address and port only for serial numbers that
        /// have none yet, so existing connection settings are left untouched.
        /// </summary>
        private void AddNewDeviceConnections(IEnumerable<StoredCamera> camerasAdded)
        {
            var camerasWithNewConnections = camerasAdded
                .Where(c => connectionInfoService.GetConnectionInfo(c.SerialNumber) == null)
                .Select(camera => new DeviceConnectionInfo(camera.SerialNumber, camera.Address, camera.Port));

            connectionInfoService.UpdateConnectionInfo(camerasWithNewConnections);
        }

        /// <summary>
        /// Rebuilds the local camera list in the order the remote site lists them; a remote camera
        /// with no local match gets a freshly built entry as a fallback.
        /// </summary>
        private void ReorderCameras(InternetSite internetSite)
        {
            var updatedCameras = new List<StoredCamera>();
            var localCameras = cameraListSettingService.Cameras;
            foreach (InternetCamera camera in internetSite.Cameras)
            {
                var localCamera = localCameras.FirstOrDefault(c => c.SerialNumber == camera.SerialNumber && c.VideoSourceIndex == camera.VideoSource);
                updatedCameras.Add(localCamera ?? new StoredCamera(camera));
            }

            cameraListSettingService.ReorderCameras(updatedCameras);
            // The Reordered event is raised on every pull while logged in, even when the order did
            // not change.
            if (cameraService.IsLoggedIn)
            {
                cameraChanged.Reordered(cameraListComposer.ComposeCameraList(updatedCameras));
            }
        }
    }
}
