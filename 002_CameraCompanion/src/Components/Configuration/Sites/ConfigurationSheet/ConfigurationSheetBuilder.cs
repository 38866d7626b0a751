namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Resources;

    using CameraCompanion.Components.Configuration.Sites;
    using CameraCompanion.Properties;

    using Telvonex.Core.Contracts;

    using Core.Components.Settings;

    using Services.Components.Configuration.Cameras;
    using Services.Components.ConfigurationSheet;
    using Services.Components.RecordConfiguration;
    using Services.Components.RecordSchedule;
    using Services.Components.RemoteAccess.Acap;
    using Services.Components.Sites;

    /// <summary>
    /// Used to build a configuration sheet.
    /// </summary>
    public class ConfigurationSheetBuilder : IConfigurationSheetBuilder
    {
        /// <summary>
        /// Path to the logo image file.
        /// </summary>
        private const string ConfigurationSheetLogoPath = "/CameraCompanion;Component/Themes/Light/Resources/LogoTransparent.png";

        /// <summary>
        /// Path to the image file used when no snapshot could be shown due to no contact with camera.
        /// </summary>
        private const string ConfigurationSheetNoContactPath = "/CameraCompanion;Component/Themes/Light/Resources/NoContact.png";

        /// <summary>
        /// Path to the image file used when no snapshot could be shown due to an invalid credential.
        /// </summary>
        private const string ConfigurationSheetInvalidCredentialsPath = "/CameraCompanion;Component/Themes/Light/Resources/InvalidCredentials.png";

        /// <summary>
        /// Path to the image file used when no snapshot could be shown due to a general camera error.
        /// </summary>
        private const string ConfigurationSheetErrorPath = "/CameraCompanion;Component/Themes/Light/Resources/Error.png";

        /// <summary>
        /// Holds the site service.
        /// </summary>
        private readonly ISiteService siteService;

        /// <summary>
        /// Holds the version info.
        /// </summary>
        private readonly IVersionInfo versionInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConfigurationSheetBuilder"/> class.
        /// </summary>
        /// <param name="siteService">the <see cref="ISiteService"/>.</param>
        /// <param name="versionInfo">the <see cref="IVersionInfo"/>.</param>
        public ConfigurationSheetBuilder(ISiteService siteService, IVersionInfo versionInfo)
        {
            this.siteService = siteService;
            this.versionInfo = versionInfo;
        }

        /// <summary>
        /// Creates all data to a configuration sheet for chosen cameras.
        /// </summary>
        /// <param name="cameraConfigurations">The <see cref="IEnumerable{CameraConfigurationData}"/> chosen to add to the configuration sheet.</param>
        /// <returns>the <see cref="SiteSheetData"/>.</returns>
        public SiteSheetData BuildSiteSheetData(IEnumerable<CameraConfigurationData> cameraConfigurations)
        {
            var siteSheetData = new SiteSheetData(
                this.siteService.CurrentSite.Name,
                this.versionInfo.Value.ProductName,
                this.versionInfo.Value.ProductVersion.ToString(3),
                new Bitmap(GetImageStream(ConfigurationSheetLogoPath)));
            // The header row goes in first, so it always comes before the camera rows. With no
            // camera configurations, the sheet holds only this header.
            siteSheetData.SheetData.Add(new HeaderSheetData());
            foreach (CameraConfigurationData cameraConfiguration in cameraConfigurations)
            {
                siteSheetData.SheetData.Add(BuildCameraSheetData(cameraConfiguration));
            }

            return siteSheetData;
        }

        /// <summary>
        /// Gets a stream for the image resource at the given path.
        /// </summary>
        /// <param name="path">Image path</param>
        /// <returns>the <see cref="Stream"/>.</returns>
        private static Stream GetImageStream(string path)
        {
            // The path is a relative pack URI into this assembly's resources. A null result from
            // GetResourceStream is turned into a FileNotFoundException that names the URI, instead
            // of failing later inside the Bitmap constructor.
            var imageUri = new Uri(path, UriKind.Relative);
            StreamResourceInfo imageStream = Application.GetResourceStream(imageUri);
            if (imageStream == null)
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find image file: {0}", imageUri));
            }

            return imageStream.Stream;
        }

        /// <summary>
        /// Gets <see cref="CameraSheetData"/> with all data that should be showns for the given camera.
        /// </summary>
        /// <param name="configurationData">The <see cref="CameraConfigurationData"/> to build for.</param>
        /// <returns>The <see cref="CameraSheetData"/> containing snapshot and service info.</returns>
        private static CameraSheetData BuildCameraSheetData(CameraConfigurationData configurationData)
        {
            Bitmap snapshot;
            // The status only decides which placeholder image is used when there is no snapshot
            // stream. If a stream is present, it is used whatever the status.
            if (configurationData.SnapshotStream == null)
            {
                if (configurationData.Status == ConfigurationStatus.NoContactWithCamera)
                {
                    snapshot = new Bitmap(GetImageStream(ConfigurationSheetNoContactPath));
                }
                else if (configurationData.Status == ConfigurationStatus.InvalidCredentials)
                {
                    snapshot = new Bitmap(GetImageStream(ConfigurationSheetInvalidCredentialsPath));
                }
                else
                {
                    snapshot = new Bitmap(GetImageStream(ConfigurationSheetErrorPath));
                }
            }
            else
            {
                // A Bitmap built from a stream needs that stream kept open for as long as the
                // Bitmap is used. The stream belongs to the caller's configuration data and is not
                // disposed here.
                snapshot = new Bitmap(configurationData.SnapshotStream);
            }

            // The groups are added in a fixed order: camera, storage, motion, continuous. Each
            // group must always add the same number of cells, whatever its state, so that cells
            // line up across cameras when rows are built.
            var cameraSheetData = new CameraSheetData(snapshot)
                                      {
                                          ConfigurationGroups =
                                              {
                                                  BuildCameraGroupData(configurationData), 
                                                  BuildStorageGroupData(configurationData), 
                                                  BuildMotionConfigurationGroupData(configurationData.MotionConfiguration), 
                                                  BuildContinuousConfigurationGroupData(configurationData.ContinuousConfiguration)
                                              }
                                      };

            return cameraSheetData;
        }

        /// <summary>
        /// Builds the <see cref="ConfigurationGroupData"/> for the camera.
        /// </summary>
        /// <param name="configurationData">The <see cref="CameraConfigurationData"/> to build for.</param>
        /// <returns>the <see cref="ConfigurationGroupData"/>.</returns>
        private static ConfigurationGroupData BuildCameraGroupData(CameraConfigurationData configurationData)
        {
            // There are always eight cells in this order. The DHCP and remote access cells are
            // blank unless Status is Ok. A remote address is replaced by fixed text instead of
            // showing the host and port.
            var generalGroupData = new ConfigurationGroupData(Resources.ConfigSheet_Camera)
                                       {
                                           CategoryData =
                                               {
                                                   configurationData.Camera.Name, 
                                                   configurationData.GeneralData.IsRemoteAddress
                                                       ? Resources.RemoteAccessAddress
                                                       : ConfigurationSheetBuilderHelper.GetAddress(configurationData.Camera.Address, configurationData.Camera.Port), 
                                                   configurationData.Status == ConfigurationStatus.Ok
                                                       ? (configurationData.GeneralData.DhcpEnabled ? Resources.ConfigSheet_Yes : Resources.ConfigSheet_No)
                                                       : string.Empty, 
                                                   configurationData.GeneralData.ModelName, 
                                                   configurationData.Camera.SerialNumber, 
                                                   configurationData.GeneralData.FirmwareVersion, 
                                                   ConfigurationSheetBuilderHelper.GetAudioStatus(configurationData.GeneralData.AudioStatus), 
                                                   configurationData.Status == ConfigurationStatus.Ok ? GetRemoteAccessMessage(configurationData.GeneralData.RemoteAccessStatus) : string.Empty
                                               }
                                       };

            return generalGroupData;
        }

        /// <summary>
        /// Builds the <see cref="ConfigurationGroupData"/> for the storages.
        /// </summary>
        /// <param name="configurationData">The <see cref="CameraConfigurationData"/> to build for.</param>
        /// <returns>the <see cref="ConfigurationGroupData"/>.</returns>
        private static ConfigurationGroupData BuildStorageGroupData(CameraConfigurationData configurationData)
        {
            var storageGroupData = new ConfigurationGroupData(Resources.ConfigSheet_Storage)
                                       {
                                           CategoryData =
                                               {
                                                   ConfigurationSheetBuilderHelper.GetStorageText(configurationData), 
                                                   ConfigurationSheetBuilderHelper.GetKeepForText(configurationData)
                                               }
                                       };

            return storageGroupData;
        }

        /// <summary>
        /// Adds categories and category components to the <see cref="ConfigurationGroupData"/> used to show the motion configuration data.
        /// </summary>
        /// <param name="cameraRecordConfiguration">The <see cref="CameraRecordConfiguration"/>.</param>
        /// <returns>the <see cref="ConfigurationGroupData"/>.</returns>
        private static ConfigurationGroupData BuildMotionConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var motionGroupData = new ConfigurationGroupData(Resources.ConfigSheet_Motion);
            if (cameraRecordConfiguration == null || !cameraRecordConfiguration.IsEnabled)
            {
                // Four matches the number of cells the enabled branch adds: detector, resolution,
                // frame rate and schedules. Change both together.
                FillWithEmptyCells(motionGroupData, 4);
            }
            else
            {
                motionGroupData.CategoryData.Add(ConfigurationSheetBuilderHelper.GetDetector(cameraRecordConfiguration));
                motionGroupData.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());
                // A frame rate of 0 is shown as the maximum-fps text, not as "0 fps".
                if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
                {
                    motionGroupData.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
                }
                else
                {
                    motionGroupData.CategoryData.Add(string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate));
                }

                // Only schedules whose Id is in ActiveScheduleIds are listed. If none match, the
                // helper shows the always-on text.
                motionGroupData.CategoryData.Add(
                    ConfigurationSheetBuilderHelper.GetActiveSchedules(
                        cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));
            }

            return motionGroupData;
        }

        /// <summary>
        /// Adds categories and category components to the <see cref="ConfigurationGroupData"/> used to show the continuous configuration data.
        /// </summary>
        /// <param name="cameraRecordConfiguration">The <see cref="CameraRecordConfiguration"/>.</param>
        /// <returns>the <see cref="ConfigurationGroupData"/>.</returns>
        private static ConfigurationGroupData BuildContinuousConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var continuousGroupData = new ConfigurationGroupData(Resources.ConfigSheet_Continuous);
            if (cameraRecordConfiguration == null || !cameraRecordConfiguration.IsEnabled)
            {
                // Three matches the enabled branch: resolution, frame rate and schedules. Unlike
                // the motion group, there is no detector cell.
                FillWithEmptyCells(continuousGroupData, 3);
            }
            else
            {
                continuousGroupData.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());
                // As in the motion group, 0 stands for the maximum frame rate.
                if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
                {
                    continuousGroupData.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
                }
                else
                {
                    continuousGroupData.CategoryData.Add(
                        string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate));
                }

                continuousGroupData.CategoryData.Add(
                    ConfigurationSheetBuilderHelper.GetActiveSchedules(
                        cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));
            }

            return continuousGroupData;
        }

        /// <summary>
        /// Fills <see cref="ConfigurationGroupData"/> with empty cells so they do not interfere with other cells when building rows.
        /// </summary>
        /// <param name="data">The <see cref="ConfigurationGroupData"/> to fill.</param>
        /// <param name="emtpyCellCount">The number of cells to fill with.</param>
        private static void FillWithEmptyCells(ConfigurationGroupData data, int emtpyCellCount)
        {
            for (int i = 0; i < emtpyCellCount; i++)
            {
                data.CategoryData.Add(string.Empty);
            }
        }

        /// <summary>
        /// Gets the remote acess message for a camera based on given <see cref="AcapStatus"/>.
        /// </summary>
        /// <param name="status">The <see cref="AcapStatus"/> for a remote access state.</param>
        /// <returns>The resource message for the remote access state.</returns>
        private static string GetRemoteAccessMessage(AcapStatus status)
        {
            // Both connected states count as "Yes", and the Starting and Stopping states count as
            // "No". Any AcapStatus value not listed throws through Asserter, so a new enum member
            // needs its own case here.
            switch (status)
            {
                case AcapStatus.TelvonexCloudConnected:
                case AcapStatus.TunnelConnected:
                    return Resources.ConfigSheet_Yes;
                case AcapStatus.NotSupported:
                    return Resources.RemoteAccessCameraViewmodel_NotSupported;
                case AcapStatus.NotRunning:
                case AcapStatus.Starting:
                case AcapStatus.Stopping:
                    return Resources.ConfigSheet_No;
                case AcapStatus.Error:
                    return Resources.RemoteAccessCameraViewmodel_Error;
                case AcapStatus.Running:
                    return Resources.RemoteAccessCameraViewmodel_Working;
                case AcapStatus.NoContactWithCamera:
                    return Resources.ConfigurationStatus_NoContactWithCamera;
                case AcapStatus.InvalidCredentials:
                    return Resources.ConfigurationStatus_InvalidCredentials;
                case AcapStatus.OtherCameraError:
                    return Resources.ConfigurationStatus_CameraError;
                case AcapStatus.Unknown:
                    return Resources.RemoteAccessCameraViewmodel_CheckingStatus;
                case AcapStatus.CheckingConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_CheckingConnectivity;
                case AcapStatus.NoConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_NoConnectivity;
                case AcapStatus.NoInternetConnection:
                    return Resources.RemoteAccessCameraViewmodel_NoInternetConnection;
                case AcapStatus.LocalAccessRequired:
                    return Resources.RemoteAccessCameraViewmodel_LocalAccessRequired;
                default:
                    throw Asserter.FailException("Unknown ACAP status " + status);
            }
        }
    }
}
