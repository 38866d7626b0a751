/*
 * Collects diagnostics from one camera into text files in an output directory. CreateReportAsync
 * opens a device with HTTP digest security and reads the model name. It fetches the server report
 * and writes it to a file prefixed with that model, then logs the installed applications and saves
 * the VMD3 motion configuration into a subdirectory. Camera communication failures become an error
 * file whose name starts with the failure kind instead of the model. Both CreateFile overloads
 * build a prefix_part_part.txt name and strip characters that cannot appear in a file name before
 * writing.
 */
namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Vapix;
    using Telvonex.Vapix.Applications;
    using Telvonex.Vapix.Maintenance;
    using Telvonex.Vapix.Parameters;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Parameters;
    using CameraCompanion.Recordings.MotionDetection.Vmd3;

    using global::Common.FileSystem;

	internal class CameraServerReport : ICameraServerReport
    {
        /// <summary>
        /// Subdirectory of the output directory that receives the VMD3 configuration files, one per
        /// model and serial number.
        /// </summary>
        private const string Vmd3Directory = "VMD3Configurations";
        private readonly IServerReportClient serverReport;
        private readonly IFileSystemOperations fileSystemOperations;
        private readonly IDeviceParamClient paramClient;
        private readonly IApplicationClient applicationClient;
        private readonly IVmd3ConfigurationService vmd3ConfigurationService;

        public CameraServerReport(
            IServerReportClient serverReport,
            IFileSystemOperations fileSystemOperations,
            IDeviceParamClient paramClient,
            IApplicationClient applicationClient,
            IVmd3ConfigurationService vmd3ConfigurationService)
        {
            this.serverReport = serverReport;
            this.fileSystemOperations = fileSystemOperations;
            this.paramClient = paramClient;
            this.applicationClient = applicationClient;
            this.vmd3ConfigurationService = vmd3ConfigurationService;
        }

        public async Task CreateReportAsync(Camera camera, string outputBaseDirectory, CancellationToken ct)
        {
            Parameter.RequiresNotNull(camera);
            Parameter.RequiresNotNull(outputBaseDirectory);

            // If the output directory can neither be found nor created, this method returns
            // without writing a report or an error file.
            var createDirResult = this.fileSystemOperations.CreateDirectoryIfNotExists(outputBaseDirectory);
            if (!createDirResult)
            {
                return;
            }

            var device = new VapixDevice(camera.Address, camera.Port, camera.Credentials, VapixSecurityMode.HttpDigest);
            try
            {
                Log.Info("Camera report started. Camera {0}", camera);

                // The model name becomes the file-name prefix of the server report, so it is read
                // first; an empty model gives a name that starts with an underscore.
                var model = await this.GetModelNameAsync(device);
                var report = await this.serverReport.GenerateServerReportAsync(device, ct);
                // The server report is written before the application listing and the VMD3 step,
                // so a VapixException in the listing leaves both this file and an error file in
                // the directory.
                this.CreateFile(camera, outputBaseDirectory, model, report);

                await this.LogInstalledCameraApplicationsAsync(device, ct);

                // VMD3 failures are caught inside this call and never reach the catch blocks
                // below.
                await this.SaveVmd3ConfigurationsAsync(camera, model, outputBaseDirectory, ct);

                Log.Info("Camera report created. Camera: {0}", camera);
            }
            catch (HttpTimeoutException ex)
            {
                // These exceptions are passed to CreateErrorFile as VapixException, so they derive
                // from it and must be caught before it. The cause string becomes the file prefix,
                // e.g. Timeout_Door_123.txt. Other exceptions, including cancellation and file
                // errors, propagate to the caller.
                this.CreateErrorFile(outputBaseDirectory, camera, "Timeout", ex);
            }
            catch (NoContactException ex)
            {
                this.CreateErrorFile(outputBaseDirectory, camera, "NoContact", ex);
            }
            catch (InvalidCredentialsException ex)
            {
                this.CreateErrorFile(outputBaseDirectory, camera, "InvalidCredentials", ex);
            }
            catch (VapixException ex)
            {
                this.CreateErrorFile(outputBaseDirectory, camera, "CameraError", ex);
            }
        }

        private async Task SaveVmd3ConfigurationsAsync(Camera camera, string model, string outputBaseDirectory, CancellationToken ct)
        {
            // The VMD3 service gets its own device object built from the camera rather than the
            // digest-secured one created in CreateReportAsync.
            var device = camera.ToVapixDevice();

            Log.Info("Retrieving VMD3 configuration from {0}", device);
            try
            {
                var configuration = await this.vmd3ConfigurationService.GetConfigurationAsync(device, ct);
                var directory = Path.Combine(outputBaseDirectory, Vmd3Directory);
                // The configuration is saved only when the subdirectory exists or can be created;
                // the name is VMD3_model_serial.txt, so cameras of the same model still get
                // separate files.
                if (this.fileSystemOperations.CreateDirectoryIfNotExists(directory))
                {
                    this.CreateFile(model, camera.SerialNumber, directory, "VMD3", configuration);
                }
            }
            catch (VapixException)
            {
                // The failure is logged and swallowed, so the rest of the report still completes
                // as a success.
                Log.Info("Failed to retrieve VMD 3 configuration from {0}", device);
            }
        }

        private async Task<string> GetModelNameAsync(VapixDevice device)
        {
            var listedParams = new List<string> { Brand.ProdShortName };
            // CancellationToken.None means this read does not observe the report's cancellation
            // token.
            var modelParam = await this.paramClient.GetParametersAsync(device, listedParams, CancellationToken.None);
            var model = modelParam[Brand.ProdShortName];
            // A null value is mapped to an empty string so callers can concatenate it into a file
            // name without a null check.
            if (model == null)
            {
                Log.Info("No model for camera: {0}:{1}", device.Address, device.Port);
                return string.Empty;
            }

            return model;
        }

        private async Task LogInstalledCameraApplicationsAsync(VapixDevice device, CancellationToken ct)
        {
            var listedApps = await this.applicationClient.ListInstalledApplicationsAsync(device, ct);

            // Names are joined with a comma and a space, e.g. applications A and B give "A, B";
            // with none installed the list part of the log line is empty.
            Log.Info("Camera applications (ACAP) installed on device {0} are: {1}", device, ApplicationsToString(listedApps));
        }

        private static string ApplicationsToString(IEnumerable<CameraApplication> listedApps)
        {
            return string.Join(", ", listedApps.Select((application) => application.Name));
        }

        private void CreateErrorFile(string outputBaseDir, Camera camera, string errorCause, VapixException e)
        {
            Log.Warn("Failed to get camera server report, from camera: {0}:{1} {2}", camera.Address, camera.Port, errorCause);
            // The exception's ToString text, which includes its type and stack trace, is the whole
            // content of the error file.
            this.CreateFile(camera, outputBaseDir, errorCause, e.ToString());
        }

        private void CreateFile(Camera camera, string outputBaseDir, string prefix, string report)
        {
            // Example: prefix M1, camera name Door and serial 123 give M1_Door_123.txt before
            // invalid characters are removed.
            string fileName = prefix + "_" + camera.Name + "_" + camera.SerialNumber + ".txt";
            fileName = RemoveInvalidCharacters(fileName);
            this.fileSystemOperations.CreateTextFile(Path.Combine(outputBaseDir, fileName), report);
        }

        private void CreateFile(string cameraModel, string serialNumber, string outputBaseDir, string prefix, string report)
        {
            // This overload takes the model and serial number directly instead of a Camera, so the
            // name is prefix_model_serial.txt.
            string fileName = prefix + "_" + cameraModel + "_" + serialNumber + ".txt";
            fileName = RemoveInvalidCharacters(fileName);
            this.fileSystemOperations.CreateTextFile(Path.Combine(outputBaseDir, fileName), report);
        }

        private static string RemoveInvalidCharacters(string fileName)
        {
            // The file-name and path sets overlap; repeated characters are harmless because
            // replacing a character that is already gone changes nothing.
            var invalidChars = new List<char>(Path.GetInvalidFileNameChars());
            invalidChars.AddRange(Path.GetInvalidPathChars());
            invalidChars.Add('='); // remove = because when it is included in report file name we get an invalid file name.
            foreach (char invalidChar in invalidChars)
            {
                // Characters are removed, not substituted, and the path separator is an invalid
                // file-name character, so "Cam/1=A" becomes "Cam1A".
                fileName = fileName.Replace(invalidChar.ToString(), string.Empty);
            }

            return fileName;
        }
    }
}
