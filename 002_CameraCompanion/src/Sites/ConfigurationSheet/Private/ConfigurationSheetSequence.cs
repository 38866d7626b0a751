/*
 * Gathers what a configuration sheet needs for one camera: a fixed set of device parameters,
 * recording rules, storage, a small snapshot, audio status and remote-access status.
 * GetCameraConfigurationDataAsync fetches these one after another and works out port and view
 * counts from the parameters. It then passes everything to static helpers that pick the continuous
 * and motion rules, find the storage those rules record to, and grade that storage. The listed
 * camera failures are caught and turned into a ConfigurationStatus with empty data, so one failing
 * camera still yields a result instead of an exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using Telvonex.Vapix.Parameters;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.Audio;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.RemoteAccess;
using CameraCompanion.RemoteAccess.Acap;
using CameraCompanion.Cameras.Snapshot;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.Sites.ConfigurationSheet.Private
{
    using Network = Telvonex.Vapix.Parameters.NetworkInterface;
    using Properties = Telvonex.Vapix.Parameters.Properties;

    internal class ConfigurationSheetSequence : IConfigurationSheetSequence
    {
        /// <summary>
        /// Fallback view count, used when the firmware predates view areas or the view-count
        /// parameter cannot be parsed.
        /// </summary>
        private const int DefaultViewCount = 1;
        /// <summary>
        /// Boot protocol value that sets the DHCP flag in the general data; the comparison is exact
        /// and case-sensitive.
        /// </summary>
        private const string Dhcp = "dhcp";

        private readonly IDeviceParamClient paramClient;
        private readonly IRecordConfigurationService recordConfigurationService;
        private readonly IStorageConfigurationService storageConfigurationService;
        private readonly ISnapshotService snapshotService;
        private readonly IAudioConfigurationService audioConfigurationService;
        private readonly IAcapStatusService acapStatusService;
        private readonly IAcapConnectionService acapConnectionService;
        private readonly IRemoteAccessInformationService remoteAccessInformationService;
        private readonly ICurrentUserService currentUserService;

        /// <summary>
        /// Fixed size requested for the sheet's snapshot image.
        /// </summary>
        private readonly Resolution snapshotResolution = new Resolution(320, 240);

        /// <summary>
        /// All parameters are fetched in one request, and every later parse reads from that single
        /// collection. Any parameter read by GetViewCount, IsMultiplePortDevice or
        /// GetGeneralCameraData must therefore appear in this list. Only index 0 of the image and
        /// image-source groups is requested.
        /// </summary>
        private static readonly List<string> CameraParameters = new List<string>
        {
            Network.BootProto,
            Brand.ProdShortName,
            Properties.Firmware.Version,
            ImageSource.NbrOfSources,
            Properties.Image.NbrOfViews,
            Properties.Image.I(0).Resolution,
            ImageSource.I(0).CameraTiltOrientation
        };

        public ConfigurationSheetSequence(IDeviceParamClient paramClient, IRecordConfigurationService recordConfigurationService, IStorageConfigurationService storageConfigurationService, ISnapshotService snapshotService, IAudioConfigurationService audioConfigurationService, IAcapStatusService acapStatusService, IAcapConnectionService acapConnectionService, IRemoteAccessInformationService remoteAccessInformationService, ICurrentUserService currentUserService)
        {
            this.paramClient = paramClient;
            this.recordConfigurationService = recordConfigurationService;
            this.storageConfigurationService = storageConfigurationService;
            this.snapshotService = snapshotService;
            this.audioConfigurationService = audioConfigurationService;
            this.acapStatusService = acapStatusService;
            this.acapConnectionService = acapConnectionService;
            this.remoteAccessInformationService = remoteAccessInformationService;
            this.currentUserService = currentUserService;
        }

        /// <summary>
        /// On success the status stays Ok. On a caught failure it returns a record carrying that
        /// failure status, with null parameters and snapshot, empty record and storage lists,
        /// Unknown audio and NoContact remote access. Any other exception, including cancellation,
        /// reaches the caller.
        /// </summary>
        public async Task<CameraConfigurationData> GetCameraConfigurationDataAsync(Camera camera, CancellationToken ct)
        {
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camera);
            Log.Info("Start getting camera configuration data from camera: {0}", camera);
            var status = ConfigurationStatus.Ok;
            // Computed before the try so that the fallback result at the end can still report it.
            var isRemote = remoteAccessInformationService.IsRemote(camera);
            try
            {
                var parameterData = await paramClient.GetParametersAsync(camera.ToVapixDevice(), CameraParameters, ct);

                // if multi-port not supported, assume device can only have 1 port
                var isMultiplePortDevice = IsMultiplePortDevice(parameterData);
                // A multi-port device is never counted as multi-view. For example, NbrOfSources
                // "1" and four views gives single-port and multi-view, and the next line then also
                // marks the device multi-port.
                var isMultipleViewDevice = IsMultipleViewDevice(parameterData, isMultiplePortDevice);
                isMultiplePortDevice = isMultiplePortDevice || isMultipleViewDevice;

                var multiDevice = camera.ToVapixCamera(isMultiplePortDevice, isMultipleViewDevice);

                // The check runs after the parameter read, so a camera that cannot be reached
                // reports NoContact first. A non-admin user lands in the InvalidCredentials catch
                // below, the same as a camera credential failure.
                if (currentUserService.CurrentUserAccessLevel != UserAccessLevel.Administrator)
                {
                    throw new InvalidCredentialsException("Can not get recording configuration when not logged in as admin.");
                }

                var recordConfig = await recordConfigurationService.GetCameraRecordConfigurationAsync(multiDevice, ct);

                IList<StorageConfiguration> storageConfig;

                // Storage failures are tolerated. A null list makes GetStorageConfiguration return
                // null, the status becomes NoStorage, and GetNumberOfSDSlotsOnDevice then never
                // enumerates the list.
                try
                {
                    storageConfig = await storageConfigurationService.RetrieveStorageConfigurationsAsync(camera, ct);
                }
                catch (StorageConfigurationException exc)
                {
                    Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}", camera, exc);
                    storageConfig = null;
                }
                catch (VapixException exc)
                {
                    Log.Warn("Failed to retrieve camera storage configuration when saving configuration sheet: {0}, {1}", camera, exc);
                    storageConfig = null;
                }
                
                // Passes the port flag after it has been widened by the view check, not the raw
                // source count.
                var stream = await snapshotService.GetSnapshotAsync(camera.Address, camera.Port, camera.Credentials, camera.VideoSourceIndex, isMultiplePortDevice, ct, snapshotResolution, false);

                var audioStatus = await audioConfigurationService.GetAudioStatusAsync(camera, ct);

                var remoteAccessStatus = await GetRemoteAccessStatusAsync(camera, ct);

                Log.Info("Finished getting camera configuration data from camera: {0}", camera);
                return BuildCameraConfigurationData(camera, status, parameterData, recordConfig, storageConfig, stream, audioStatus, remoteAccessStatus, isRemote);
            }
            catch (NoContactException exc)
            {
                Log.Warn("Unable to contact camera when saving configuration sheet: {0} {1}", camera, exc);
                status = ConfigurationStatus.NoContact;
            }
            catch (InvalidCredentialsException exc)
            {
                Log.Warn("Invalid credentials for camera when saving configuration sheet: {0} {1}", camera, exc);
                status = ConfigurationStatus.InvalidCredentials;
            }
            catch (VapixException exc)
            {
                // Storage-level VapixExceptions are already handled by the inner catch; this one
                // covers the parameter, recording, snapshot, audio and remote-access calls.
                Log.Warn("Vapix exception from camera when saving configuration sheet: {0} {1}", camera, exc);
                status = ConfigurationStatus.Error;
            }
            catch (RepairableConfigurationException exc)
            {
                Log.Warn("Stream profile(s) is missing on camera {0} {1}", camera, exc);
                status = ConfigurationStatus.ConfigurationError;
            }
            catch (UpgradeStreamProfilesAndActionRulesException exc)
            {
                Log.Warn("Upgrade of stream profiles and action rules failed for camera when saving configuration sheet: {0} {1}", camera, exc);
                status = ConfigurationStatus.ConfigurationNeedsUpdate;
            }

            // Reached only through one of the catches above, since the try block returns on
            // success.
            return BuildCameraConfigurationData(camera, status, null, new List<CameraRecordConfiguration>(), new List<StorageConfiguration>(), null, CameraAudioStatus.Unknown, AcapStatus.NoContact, isRemote);
        }
        
        /// <summary>
        /// The status service's result is returned unchanged unless it is Running. In that case a
        /// connectivity test runs, and a failed test downgrades the status to NoConnectivity.
        /// </summary>
        private async Task<AcapStatus> GetRemoteAccessStatusAsync(Camera camera, CancellationToken ct)
        {
            var status = await acapStatusService.GetStatusAsync(camera, ct);
            if (status == AcapStatus.Running)
            {
                var hasConnection = await acapConnectionService.TestConnectivityAsync(camera, ct);
                if (!hasConnection)
                {
                    status = AcapStatus.NoConnectivity;
                }
            }

            return status;
        }

        private static bool IsMultipleViewDevice(NameValueCollection parameterData, bool isMultiplePortDevice)
        {
            var viewCount = GetViewCount(parameterData);
            // True only when the view count exceeds 1 on a single-port device.
            return !isMultiplePortDevice && viewCount > 1;
        }

        /// <summary>
        /// Parameters are null on the failure path, which GetGeneralCameraData handles. The record
        /// list is never null here.
        /// </summary>
        private static CameraConfigurationData BuildCameraConfigurationData(Camera camera, ConfigurationStatus status, NameValueCollection parameters, IEnumerable<CameraRecordConfiguration> recordConfigurations, IEnumerable<StorageConfiguration> storageConfigurations, Stream snapshotStream, CameraAudioStatus audioStatus, AcapStatus remoteAccessStatus, bool isRemoteAddress)
        {
            var generalData = GetGeneralCameraData(parameters, audioStatus, remoteAccessStatus, isRemoteAddress);
            var continuous = GetContinuousRecordConfiguration(recordConfigurations);
            var motion = GetMotionRecordConfiguration(recordConfigurations);
            var storageConfiguration = GetStorageConfiguration(storageConfigurations, continuous, motion);
            var storageStatus = GetStorageStatus(storageConfiguration);
            var numOfStorageSlots = GetNumberOfSDSlotsOnDevice(storageConfigurations, storageStatus);
            return new CameraConfigurationData(camera, generalData, continuous, motion, status, storageConfiguration, storageStatus, numOfStorageSlots, snapshotStream);
        }

        /// <summary>
        /// Counts SD-card entries among all retrieved storage, not just the matched one. With
        /// NoStorage it returns 0 without touching the list, which may be null.
        /// </summary>
        private static int GetNumberOfSDSlotsOnDevice(IEnumerable<StorageConfiguration> storageConfigurations, StorageStatus storageStatus)
        {
            var numOfStorageSlots = 0;
            if (storageStatus != StorageStatus.NoStorage)
            {
                numOfStorageSlots = storageConfigurations.Count(s => s.IsSDCard);
            }
            return numOfStorageSlots;
        }

        private static bool IsMultiplePortDevice(NameValueCollection parameterData)
        {
            int nbrOfSources;
            // A missing or unparsable source count is treated as a single port.
            return int.TryParse(parameterData[ImageSource.NbrOfSources], out nbrOfSources) && nbrOfSources > 1;
        }

        private static int GetViewCount(NameValueCollection parameters)
        {
            Version firmwareVersion;
            // Firmware older than the view-area minimum, with no tilt orientation reported, always
            // yields one view whatever NbrOfViews says. If the firmware version cannot be parsed,
            // the count falls through to NbrOfViews; for example, "4" there gives 4.
            if (Version.TryParse(parameters[Properties.Firmware.Version], out firmwareVersion)
                && firmwareVersion < FirmwareVersion.MinimumViewAreasVersion &&
                string.IsNullOrWhiteSpace(parameters[ImageSource.I(0).CameraTiltOrientation]))
            {
                return DefaultViewCount;
            }

            int numberOfViews;
            return int.TryParse(parameters[Properties.Image.NbrOfViews], out numberOfViews) ? numberOfViews : DefaultViewCount;
        }

        private static CameraGeneralData GetGeneralCameraData(NameValueCollection parameters, CameraAudioStatus audioStatus, AcapStatus remoteAccessStatus, bool isRemoteAddress)
        {
            if (parameters == null)
            {
                // Failure path: no DHCP flag, and empty product and firmware strings.
                return new CameraGeneralData(false, string.Empty, string.Empty, audioStatus, remoteAccessStatus, isRemoteAddress);
            }

            // A parameter the camera did not return comes through as null, since the
            // NameValueCollection indexer yields null for absent keys.
            return new CameraGeneralData(parameters[Network.BootProto] == Dhcp, parameters[Brand.ProdShortName], parameters[Properties.Firmware.Version], audioStatus, remoteAccessStatus, isRemoteAddress);
        }

        private static CameraRecordConfiguration GetContinuousRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            // The first matching rule wins when several exist, and the result is null when none
            // exist.
            return recordConfigurations.FirstOrDefault(c => c.RecordingType == RecordingType.Continuous);
        }

        private static CameraRecordConfiguration GetMotionRecordConfiguration(IEnumerable<CameraRecordConfiguration> recordConfigurations)
        {
            // Motion and custom rule types are treated alike; the first one found is used.
            return recordConfigurations.FirstOrDefault(c => c.RecordingType.IsMotionOrCustomType());
        }

        private static StorageConfiguration GetStorageConfiguration(IEnumerable<StorageConfiguration> storageConfigurations, CameraRecordConfiguration continuous, CameraRecordConfiguration motion)
        {
            // The continuous rule's storage takes priority; the motion rule's storage is used only
            // when there is no continuous rule.
            var recordConfig = continuous ?? motion;
            // Storage is matched by comparing DiskId with the rule's StorageId. The result is null
            // when no rule exists, no storage list exists, or nothing matches.
            return recordConfig != null && storageConfigurations != null ? storageConfigurations.FirstOrDefault(storage => storage.DiskId == recordConfig.StorageId) : null;
        }

        private static StorageStatus GetStorageStatus(StorageConfiguration configuration)
        {
            var status = StorageStatus.NoStorage;
            if (configuration != null)
            {
                // Only storage that is connected and not full, locked or read-only counts as
                // healthy. A healthy entry that is not a network share is reported as SDCard.
                if (configuration.Disk.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.Connected && !configuration.Disk.IsDiskFull && !configuration.Disk.IsDiskLocked && !configuration.Disk.IsDiskReadOnly)
                {
                    status = configuration.IsNetworkShare ? StorageStatus.NetworkShare : StorageStatus.SDCard;
                }
                else if (configuration.IsSDCard)
                {
                    // An unhealthy entry is classed by its kind, with SD card checked before
                    // network share.
                    status = StorageStatus.SDCardError;
                }
                else if (configuration.IsNetworkShare)
                {
                    status = StorageStatus.NetworkShareError;
                }
                else
                {
                    status = StorageStatus.Unknown;
                }
            }

            return status;
        }
    }
}
