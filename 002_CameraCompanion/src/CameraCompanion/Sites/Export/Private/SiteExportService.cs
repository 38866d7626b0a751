namespace CameraCompanion.Sites.Export.Private
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;

    using global::Common.FileSystem;

    using CameraCompanion.Cameras;
    using CameraCompanion.Sites.Import;
    using CameraCompanion.Sites.InternetSites;

    /// <summary>
    /// The site export service.
    /// </summary>
    internal class SiteExportService : ISiteExportService
    {
        // Dependencies
        private readonly ISiteFileWriter siteFileWriter;
        private readonly IInternetSiteSettingService internetSiteSettingService;
        private readonly ICameraListSettingService cameraListSettingService;
        private readonly IFileSystemOperations fileSystemOperations;

        /// <summary>
        /// Initializes a new instance of the <see cref="SiteExportService"/> class.
        /// </summary>
        /// <param name="siteFileWriter">
        /// The siteFileWriter.
        /// </param>
        /// <param name="internetSiteSettingService">
        /// Setting service for internet sites.
        /// </param>
        /// <param name="cameraListSettingService">
        /// Setting service for sites.
        /// </param>
        /// <param name="fileSystemOperations">
        /// The file system operations.
        /// </param>
        public SiteExportService(ISiteFileWriter siteFileWriter, IInternetSiteSettingService internetSiteSettingService, ICameraListSettingService cameraListSettingService, IFileSystemOperations fileSystemOperations)
        {
            this.siteFileWriter = siteFileWriter;
            this.internetSiteSettingService = internetSiteSettingService;
            this.cameraListSettingService = cameraListSettingService;
            this.fileSystemOperations = fileSystemOperations;
        }

        /// <summary>
        /// The export site to file async.
        /// </summary>
        /// <param name="path">
        /// The path.
        /// </param>
        /// <returns>
        /// Returns a task.
        /// </returns>
        public async Task ExportSiteToFileAsync(string path)
        {
            // Rejects a null, empty or whitespace path before any file is created.
            Parameter.RequiresNotNullOrWhiteSpace(path);
            
            // FileMode.Create overwrites an existing file. The file is opened before the cameras
            // are read, so a failure while reading them leaves it empty.
            Log.Info("Writing export site file: {0}", path);

            // Operate accesses site file from filesystem
            using (var fileStream = this.fileSystemOperations.OpenFile(path, FileMode.Create))
            {
                // Write convert sites and write to site file
                await this.siteFileWriter.WriteFileAsync(this.GetExportCameras(), fileStream);
            }
        }

        /// <summary>
        /// Gets the export cameras.
        /// </summary>
        /// <returns>
        /// A list of exportable cameras.
        /// </returns>
        private IEnumerable<ExportCamera> GetExportCameras()
        {
            // An internet site, when one is set, takes over: only its cameras are exported, never
            // the local camera list.
            var internetSite = this.internetSiteSettingService.GetInternetSite();

            // If the current site is an Internet site we can only export that.
            if (internetSite != null)
            {
                return ConvertFromInternetCamera(internetSite.Cameras);
            }

            return ConvertFromCamera(this.cameraListSettingService.Cameras);
        }

        /// <summary>
        /// Converts internet camera serialization file.
        /// </summary>
        /// <param name="cameras">
        /// The cameras.
        /// </param>
        /// <returns>
        /// Returns an array of converted cameras.
        /// </returns>
        private static IEnumerable<ExportCamera> ConvertFromInternetCamera(IEnumerable<InternetCamera> cameras)
        {
            Log.Info("ControlEvent - Converting internet cameras");

            var converted = new List<ExportCamera>();

            foreach (var camera in cameras)
            {
                // Host name and external port are used only as a pair. If either is missing, both
                // fall back, e.g. a host name with no external port exports
                // ManualAddress:ManualPort.
                var host = !string.IsNullOrWhiteSpace(camera.HostName) && camera.ExternalPort != null ? 
                    camera.HostName : camera.ManualAddress;
                var port = !string.IsNullOrWhiteSpace(camera.HostName) && camera.ExternalPort != null ? 
                    camera.ExternalPort.Value : camera.ManualPort;

                converted.Add(new ExportCamera(camera.Name, host, port, camera.SerialNumber, camera.VideoSource));
            }

            return converted;
        }

        /// <summary>
        /// Converts camera serialization file.
        /// </summary>
        /// <param name="cameras">
        /// The cameras.
        /// </param>
        /// <returns>
        /// Returns an array of converted cameras.
        /// </returns>
        private static IEnumerable<ExportCamera> ConvertFromCamera(IEnumerable<StoredCamera> cameras)
        {
            Log.Info("ControlEvent - Converting local cameras");

            // This is lazy: the projection runs when the file writer enumerates it, while the file
            // stream is open.
            return cameras.Select(c => new ExportCamera(c.Name, c.Address, c.Port, c.SerialNumber, c.VideoSourceIndex));
        }
    }
}
