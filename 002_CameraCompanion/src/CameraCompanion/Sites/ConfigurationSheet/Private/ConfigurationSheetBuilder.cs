/*
 * Turns a sequence of per-camera configuration results into the data model of a site configuration
 * sheet. The result is a SiteSheetData that carries the current site name, the product name, a
 * three-part product version and a logo, followed by one header row and one row per camera. Each
 * camera row holds a snapshot or placeholder image plus four groups of text cells (camera,
 * storage, motion, continuous) built by the Build*GroupData methods, which hand most text
 * formatting to ConfigurationSheetBuilderHelper. HeaderSheetData labels the same four groups, so
 * every camera group must add exactly as many cells, in the same order, as its header group.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Resources;
using Telvonex.Core.Contracts;
using Telvonex.Core.Extensions;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.RemoteAccess.Acap;
using Common.Settings;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    internal class ConfigurationSheetBuilder : IConfigurationSheetBuilder
    {
        /// <summary>
        /// Relative resource URIs for the sheet logo and the three placeholder images. They are
        /// resolved through GetImageStream, which throws when the resource is absent.
        /// </summary>
        private const string ConfigurationSheetLogoPath = "/CameraCompanion;Component/Themes/Light/Resources/LogoTransparent.png";
        private const string ConfigurationSheetNoContactPath = "/CameraCompanion;Component/Themes/Light/Resources/NoContact.png";
        private const string ConfigurationSheetInvalidCredentialsPath = "/CameraCompanion;Component/Themes/Light/Resources/InvalidCredentials.png";
        private const string ConfigurationSheetErrorPath = "/CameraCompanion;Component/Themes/Light/Resources/Error.png";

        private readonly ISiteService siteService;
        private readonly IVersionInfo versionInfo;

        public ConfigurationSheetBuilder(ISiteService siteService, IVersionInfo versionInfo)
        {
            this.siteService = siteService;
            this.versionInfo = versionInfo;
        }

        /// <summary>
        /// The header row is added before any camera row, so it sits first in SheetData, and camera
        /// rows follow in the enumeration order of cameraConfigurations. An empty sequence yields a
        /// sheet with only the header row.
        /// </summary>
        public SiteSheetData BuildSiteSheetData(IEnumerable<CameraConfigurationData> cameraConfigurations)
        {
            SiteSheetData siteSheetData = new SiteSheetData(siteService.CurrentSite.Name, versionInfo.Value.ProductName, versionInfo.Value.ProductVersion.ToString(3),
                new Bitmap(GetImageStream(ConfigurationSheetLogoPath)));

            siteSheetData.SheetData.Add(new HeaderSheetData());
            foreach (var cameraConfiguration in cameraConfigurations)
            {
                siteSheetData.SheetData.Add(BuildCameraSheetData(cameraConfiguration));
            }

            return siteSheetData;
        }

        /// <summary>
        /// Loads an application resource by relative URI. A null result from
        /// Application.GetResourceStream becomes a FileNotFoundException naming the URI, so callers
        /// never receive a null stream.
        /// </summary>
        private static Stream GetImageStream(string path)
        {
            Uri imageUri = new Uri(path, UriKind.Relative);
            StreamResourceInfo resource = Application.GetResourceStream(imageUri);
            if (resource == null)
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find image file: {0}", imageUri));
            }

            return resource.Stream;
        }

        private static CameraSheetData BuildCameraSheetData(CameraConfigurationData configurationData)
        {
            Image cameraImage;
            // Without a snapshot, the placeholder is chosen by status: NoContact and
            // InvalidCredentials have their own images, and every other status, including Ok, gets
            // the generic error image.
            if (configurationData.SnapshotStream == null)
            {
                if (configurationData.Status == ConfigurationStatus.NoContact)
                {
                    cameraImage = new Bitmap(GetImageStream(ConfigurationSheetNoContactPath));
                }
                else if (configurationData.Status == ConfigurationStatus.InvalidCredentials)
                {
                    cameraImage = new Bitmap(GetImageStream(ConfigurationSheetInvalidCredentialsPath));
                }
                else
                {
                    cameraImage = new Bitmap(GetImageStream(ConfigurationSheetErrorPath));
                }
            }
            else
            {
                cameraImage = new Bitmap(configurationData.SnapshotStream);
            }

            // The four groups are added in the same order as the header groups in HeaderSheetData,
            // which keeps each camera's cells under the right header labels.
            return new CameraSheetData(cameraImage)
            {
                ConfigurationGroups =
                {
                    BuildCameraGroupData(configurationData),
                    BuildStorageGroupData(configurationData),
                    BuildMotionConfigurationGroupData(configurationData.MotionConfiguration),
                    BuildContinuousConfigurationGroupData(configurationData.ContinuousConfiguration)
                }
            };
        }

        /// <summary>
        /// Produces eight cells that match the eight camera header labels. The DHCP and remote
        /// access cells are left as empty strings unless Status is Ok, but they are still added so
        /// the cell count never changes. A remote address is shown as a fixed label instead of the
        /// formatted address and port.
        /// </summary>
        private static ConfigurationGroupData BuildCameraGroupData(CameraConfigurationData configurationData)
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Camera)
            {
                CategoryData =
                {
                    configurationData.Camera.Name,
                    configurationData.GeneralData.IsRemoteAddress
                        ? Resources.RemoteAccessAddress
                        : ConfigurationSheetBuilderHelper.GetAddress(configurationData.Camera.Address, configurationData.Camera.Port),
                    configurationData.Status == ConfigurationStatus.Ok
                        ? configurationData.GeneralData.DhcpEnabled
                            ? Resources.ConfigSheet_Yes
                            : Resources.ConfigSheet_No
                        : string.Empty,
                    configurationData.GeneralData.ModelName,
                    configurationData.Camera.SerialNumber,
                    configurationData.GeneralData.FirmwareVersion,
                    ConfigurationSheetBuilderHelper.GetAudioStatus(configurationData.GeneralData.AudioStatus),
                    configurationData.Status == ConfigurationStatus.Ok
                        ? GetRemoteAccessMessage(configurationData.GeneralData.RemoteAccessStatus)
                        : string.Empty
                }
            };
        }

        private static ConfigurationGroupData BuildStorageGroupData(CameraConfigurationData configurationData)
        {
            return new ConfigurationGroupData(Resources.ConfigSheet_Storage)
            {
                CategoryData =
                {
                    ConfigurationSheetBuilderHelper.GetStorageText(configurationData),
                    ConfigurationSheetBuilderHelper.GetKeepForText(configurationData)
                }
            };
        }

        /// <summary>
        /// Produces four cells: detector, resolution, frame rate and active schedules. A null or
        /// disabled configuration gets four empty cells, so the row stays aligned with the motion
        /// header.
        /// </summary>
        private static ConfigurationGroupData BuildMotionConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var data = new ConfigurationGroupData(Resources.ConfigSheet_Motion);
            if (cameraRecordConfiguration == null || !cameraRecordConfiguration.IsEnabled)
            {
                FillWithEmptyCells(data, 4);
                return data;
            }

            data.CategoryData.Add(ConfigurationSheetBuilderHelper.GetDetector(cameraRecordConfiguration));
            data.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());
            // A frame rate of 0 is shown as the maximum-fps label. Any other value is formatted
            // into the fps text; for example, 15 gives the fps resource with 15 substituted.
            if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
            {
                data.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
            }
            else
            {
                data.CategoryData.Add(string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate));
            }

            // Only schedules whose Id appears in ActiveScheduleIds are listed, in the order of
            // Schedules. If none match, the helper returns the always-on text.
            data.CategoryData.Add(ConfigurationSheetBuilderHelper.GetActiveSchedules(
                cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));

            return data;
        }

        /// <summary>
        /// Works like the motion group without the detector cell. It yields three cells, or three
        /// empty cells when the configuration is null or disabled.
        /// </summary>
        private static ConfigurationGroupData BuildContinuousConfigurationGroupData(CameraRecordConfiguration cameraRecordConfiguration)
        {
            var data = new ConfigurationGroupData(Resources.ConfigSheet_Continuous);
            if (cameraRecordConfiguration == null || !cameraRecordConfiguration.IsEnabled)
            {
                FillWithEmptyCells(data, 3);
                return data;
            }

            data.CategoryData.Add(cameraRecordConfiguration.StreamProfile.VideoResolution.ToString());
            if (cameraRecordConfiguration.StreamProfile.FrameRate == 0)
            {
                data.CategoryData.Add(Resources.ConfigSheet_FrameRate_MaxFps);
            }
            else
            {
                data.CategoryData.Add(string.Format(CultureInfo.InvariantCulture, Resources.ConfigSheet_Fps, cameraRecordConfiguration.StreamProfile.FrameRate));
            }
            data.CategoryData.Add(ConfigurationSheetBuilderHelper.GetActiveSchedules(
                cameraRecordConfiguration.Schedules.Where(s => cameraRecordConfiguration.ActiveScheduleIds.Contains(s.Id))));

            return data;
        }

        /// <summary>
        /// Pads a group with empty strings so a row without data keeps the same cell count as its
        /// header.
        /// </summary>
        private static void FillWithEmptyCells(ConfigurationGroupData data, int emtpyCellCount)
        {
            for (int i = 0; i < emtpyCellCount; i++)
            {
                data.CategoryData.Add(string.Empty);
            }
        }

        /// <summary>
        /// Maps each AcapStatus to the text shown in the remote access cell, and several statuses
        /// share the yes or no text. A value not listed throws the exception built by
        /// Asserter.FailException, so every AcapStatus member that can reach this method needs a
        /// case here.
        /// </summary>
        private static string GetRemoteAccessMessage(AcapStatus status)
        {
            switch (status)
            {
                case AcapStatus.Ok:
                case AcapStatus.Running:
                    return Resources.ConfigSheet_Yes;
                case AcapStatus.NotSupported:
                    return Resources.RemoteAccessCameraViewmodel_NotSupported;
                case AcapStatus.NotInstalled:
                case AcapStatus.Disabling:
                case AcapStatus.Stopped:
                    return Resources.ConfigSheet_No;
                case AcapStatus.WaitingToBeConfigured:
                    return Resources.RemoteAccessCameraViewmodel_Error;
                case AcapStatus.Configuring:
                    return Resources.RemoteAccessCameraViewmodel_Working;
                case AcapStatus.NoContact:
                    return Resources.ConfigurationStatus_NoContactWithCamera;
                case AcapStatus.InvalidCredentials:
                    return Resources.ConfigurationStatus_InvalidCredentials;
                case AcapStatus.Error:
                    return Resources.ConfigurationStatus_CameraError;
                case AcapStatus.CheckingStatus:
                    return Resources.RemoteAccessCameraViewmodel_CheckingStatus;
                case AcapStatus.CheckingConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_CheckingConnectivity;
                case AcapStatus.NoConnectivity:
                    return Resources.RemoteAccessCameraViewmodel_NoConnectivity;
                case AcapStatus.NoInternetConnection:
                    return Resources.RemoteAccessCameraViewmodel_NoInternetConnection;
                case AcapStatus.UpnpConnected:
                    return Resources.RemoteAccessCameraViewmodel_LocalAccessRequired;
                default:
                    throw Asserter.FailException("Unknown ACAP status " + status);
            }
        }
    }
}
