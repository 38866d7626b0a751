/*
 * Provides the storage operations for one camera by forwarding calls to injected share, disk and
 * parameter clients, adding argument checks and logging. Listing configurable disks first lists
 * all disks, then queries the capabilities of each SD card in parallel, and keeps only those
 * reporting ext4 together with every network share. Automatic cleanup is written and read as a
 * pair of device parameters, "Storage.<group>.CleanupPolicyActive" and
 * "Storage.<group>.CleanupMaxAge", whose keys are built by one shared helper. The service keeps no
 * mutable state beyond its four constructor dependencies.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using Telvonex.Vapix;
using Telvonex.Vapix.Disks;
using Telvonex.Vapix.Shares;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Devices.Storage;

namespace CameraCompanion.Devices.Storage.Private {
    internal class StorageService : IStorageService {
        

        private readonly IShareClient shareClient;
        private readonly IDiskClient diskClient;
        private readonly IDeviceParamClient paramClient;
        /// <summary>
        /// Supplies the cleanup max age used when SetAutomaticDiskCleanupAsync is called without
        /// one.
        /// </summary>
        private readonly ICleanupMaxAgeDefaultValueSetting cleanupMaxAgeDefaultValue;

        /// <summary>
        /// Every dependency is required, so a null argument fails here rather than at the first
        /// call that uses it.
        /// </summary>
        public StorageService(IShareClient shareClient, IDiskClient diskClient, IDeviceParamClient paramClient, ICleanupMaxAgeDefaultValueSetting cleanupMaxAgeDefaultValue) {
            Parameter.RequiresNotNull(shareClient);
            Parameter.RequiresNotNull(diskClient);
            Parameter.RequiresNotNull(paramClient);
            Parameter.RequiresNotNull(cleanupMaxAgeDefaultValue);

            this.shareClient = shareClient;
            this.diskClient = diskClient;
            this.paramClient = paramClient;
            this.cleanupMaxAgeDefaultValue = cleanupMaxAgeDefaultValue;
        }

        /// <summary>
        /// Returns the configurable disks.
        /// 
        /// <para>
        /// The list includes all network shares and all SD cards that are recognized as having proper support for ext4 
        /// (needed to store Valuenable recordings). 
        /// </para>
        /// </summary>
        public async Task<IList<Disk>> GetConfigurableDisksAsync(VapixDevice device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            // Listing runs first; if it throws a VapixException that exception propagates and no
            // capability queries are made.
            var disks = await ListDisksAsync(device, ct);
            return await RetrieveValidDisksAsync(device, disks, ct);
        }

        public Task<NetworkShareTestResult> TestNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare, CancellationToken cancellationToken) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNull(networkShare);

            return shareClient.TestNetworkStorageAsync(device, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, cancellationToken);
        }

        /// <summary>
        /// Builds a VapixDevice from address, port and credentials and then goes through the same
        /// checks as the device overload.
        /// </summary>
        public Task<NetworkShareTestResult> TestNetworkShareAsync(string address, int port, NetworkCredential credentials, NetworkShareInfo networkShare, CancellationToken cancellationToken) {
            return TestNetworkShareAsync(new VapixDevice(address, port, credentials), networkShare, cancellationToken);
        }

        public Task MountDiskAsync(VapixDevice device, string diskId, CancellationToken ct) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Log.Info("Mount disk on camera: {0}", device);
            return diskClient.MountDiskAsync(device, diskId, ct);
        }

        public async Task UnmountDiskAsync(VapixDevice device, string diskId, CancellationToken ct) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Log.Info("Unmounting disk on camera: {0}", device);
            await diskClient.UnmountDiskAsync(device, diskId, ct);
        }

        public Task FormatDiskAsync(VapixDevice device, string diskId, DiskFileSystem fileSystem) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);
            // Rejects the enum's default value, so the caller has to choose a file system
            // explicitly.
            Parameter.Requires(fileSystem != default(DiskFileSystem), "The file system format has to be defined");

            Log.Info("Format disk on camera {0} to {1}", device, fileSystem);
            
            // Passes an empty cancellation token, so a caller has no way to cancel a running
            // format.
            return diskClient.FormatDiskAsync(device, diskId, fileSystem, default(CancellationToken));
        }

        public Task SetAutomaticDiskCleanupAsync(VapixDevice device, string diskGroup, int? cleanupMaxAge = null) {
            // cleanupMaxAge is optional. If not set - use the setting specified in the configuration file
            if (cleanupMaxAge == null) {
                // The configured default goes through the same range check below, so a setting
                // outside 1 to 7000 makes this call fail.
                cleanupMaxAge = cleanupMaxAgeDefaultValue.Value;
            }

            // A value of 30 passes; 0 or 7001 fails the requirement before any parameter is sent
            // to the device.
            Parameter.Requires(cleanupMaxAge >= 1 && cleanupMaxAge <= 7000, 
                "cleanupMaxAge must be in interval 1 - {0} but was {1}", 7000, cleanupMaxAge);

            // The policy and the age are sent in one request; for group "Group1" and age 30 this
            // sets "Storage.Group1.CleanupPolicyActive" to "fifo" and
            // "Storage.Group1.CleanupMaxAge" to "30", formatted with the invariant culture.
            var setParams = new NameValueCollection {
                { ParameterComposer("Storage", diskGroup, "CleanupPolicyActive"), "fifo" },
                { ParameterComposer("Storage", diskGroup, "CleanupMaxAge"), cleanupMaxAge.Value.ToString(CultureInfo.InvariantCulture) }
            };

            return paramClient.SetParametersAsync(device, setParams, default(CancellationToken));
        }

        /// <summary>
        /// Requests both cleanup parameters because the age is only reported when the policy is
        /// "fifo".
        /// </summary>
        public Task<int?> GetAutomaticDiskCleanupMaxAgeAsync(VapixDevice device, string diskGroup, CancellationToken ct) {
            IList<string> list = new List<string>() {
                ParameterComposer("Storage", diskGroup, "CleanupPolicyActive"),
                ParameterComposer("Storage", diskGroup, "CleanupMaxAge")
            };

            // The returned parameters are turned into the nullable age once the request completes.
            return paramClient.GetParametersAsync(device, list, ct).Then(response => {
                return ParseCleanupMaxAgeResponse(response, diskGroup);
            });
        }

        public Task<string> BindNetworkShareAsync(VapixDevice device, string shareId, bool autoMount = false) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(shareId);

            // The cancellation token is passed before autoMount to match the share client's
            // parameter order.
            return shareClient.BindNetworkShareAsync(device, shareId, default(CancellationToken), autoMount);
        }

        public Task UnbindNetworkShareAsync(VapixDevice device, string shareId, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            return shareClient.UnbindNetworkShareAsync(device, shareId, ct);
        }

        public Task<string> ConnectNetworkShareAsync(VapixDevice device, NetworkShareInfo networkShare) {
            Parameter.RequiresNotNull(device);

            return shareClient.AddNetworkShareAsync(device, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, default(CancellationToken));
        }

        public Task<string> ModifyNetworkShareAsync(VapixDevice device, string shareId, NetworkShareInfo networkShare) {
            Parameter.RequiresNotNull(device);
            Parameter.RequiresNotNullOrWhiteSpace(shareId);
            Parameter.RequiresNotNull(networkShare);

            return shareClient.ModifyNetworkShareAsync(device, shareId, networkShare.NiceName, networkShare.Address, networkShare.ShareName, networkShare.UserName, networkShare.Password, default(CancellationToken));
        }

        public Task<IEnumerable<NetworkShare>> ListNetworkSharesAsync(VapixDevice device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            return shareClient.ListNetworkSharesAsync(device, ct);
        }

        /// <summary>
        /// A null result stays null; any other sequence is copied into a list.
        /// </summary>
        static IList<Disk> ParseSuccessfulResponse(IEnumerable<Disk> result) => result?.ToList();

        /// <summary>
        /// All SD cards must support ext4 to be selected as being valid storage for Valuenable recordings. This filter is used when listing available SD cards.
        /// </summary>
        /// <returns>The disk that has proper support for ext4.</returns>
        /// <param name="fileSystems">File systems.</param>
        /// <param name="disk">Disk.</param>
        static Disk HandleFilterDisksWithoutExt4Support(IEnumerable<FileSystemCapabilities> fileSystems, Disk disk) {
            // Returns null instead of the disk when ext4 is missing; RetrieveValidDisksAsync
            // removes those nulls afterwards.
            return fileSystems.Any(s => s.FileSystem == DiskFileSystem.Ext4) ? disk : null;
        }

        /// <summary>
        /// Missing keys read as null from the collection, and that case, like every other failure,
        /// ends in the logged null return.
        /// </summary>
        static int? ParseCleanupMaxAgeResponse(NameValueCollection parameters, string diskGroup) {
            var cleanupPolicyActiveKey = ParameterComposer("Storage", diskGroup, "CleanupPolicyActive");
            var cleanupMaxAgeKey = ParameterComposer("Storage", diskGroup, "CleanupMaxAge");
            var cleanupPolicyActive = parameters[cleanupPolicyActiveKey];
            var cleanupMaxAge = parameters[cleanupMaxAgeKey];

            // Both values have to be present and non-blank, otherwise the result is null.
            if (!string.IsNullOrWhiteSpace(cleanupPolicyActive) && !string.IsNullOrWhiteSpace(cleanupMaxAge)) {
                var isParsed = int.TryParse(cleanupMaxAge, out var cleanupMaxAgeInt);
                // The policy comparison ignores case, so "FIFO" with "30" yields 30, while "none"
                // with "30" or "fifo" with "abc" yields null.
                var isValidCleanupPolicyActive = cleanupPolicyActive.Equals("fifo", StringComparison.OrdinalIgnoreCase);
                if (isParsed && isValidCleanupPolicyActive) {
                    return cleanupMaxAgeInt;
                }
            }

            Log.Info("Could not get the clean up maximum age");
            return null;
        }

        /// <summary>
        /// Joins the three parts with dots, for example ("Storage", "Group1", "CleanupMaxAge")
        /// becomes "Storage.Group1.CleanupMaxAge"; the setter and the getter both use it, so their
        /// keys match.
        /// </summary>
        static string ParameterComposer(string parentGroup, string group, string parameter) {
            StringBuilder builder = new StringBuilder();
            builder.Append(parentGroup);
            builder.Append(".");
            builder.Append(group);
            builder.Append(".");
            builder.Append(parameter);
            return builder.ToString();
        }

        /// <summary>
        /// Takes the device apart into address, port and credentials and checks each piece, with a
        /// port of 0 or below rejected.
        /// </summary>
        Task<IList<FileSystemCapabilities>> GetDiskCapabilitiesAsync(string address, int port, NetworkCredential credentials, string diskId, CancellationToken ct) {
            Parameter.RequiresNotNullOrWhiteSpace(address);
            Parameter.Requires(port > 0, "port must be greater than 0 but was {0}", port);
            Parameter.RequiresNotNull(credentials);
            Parameter.RequiresNotNullOrWhiteSpace(diskId);

            Log.Info("Get capabilities for disk {0} on camera: {1}", diskId, address);
            // The device is rebuilt with the default security mode and a null last argument, so
            // settings of the caller's device beyond address, port and credentials do not carry
            // over.
            var device = new VapixDevice(address, port, credentials, default(VapixSecurityMode), null);
            return diskClient.GetCapabilitiesAsync(device, diskId, ct);
        }

        async Task<IList<Disk>> ListDisksAsync(VapixDevice device, CancellationToken ct) {
            Parameter.RequiresNotNull(device);

            try {
                var result = await diskClient.ListDisksAsync(device, ct);
                return ParseSuccessfulResponse(result);
            } catch (VapixException e) {
                // Logs the address and port, then rethrows with the original stack trace so
                // GetConfigurableDisksAsync fails as a whole.
                Log.Warn("Could not list disks {0}:{1}. Error {2}", device.Address, device.Port, e);
                throw;     // No reason to continue with volumes if failed.
            }
        }

        async Task<IList<Disk>> RetrieveValidDisksAsync(VapixDevice device, IEnumerable<Disk> disks, CancellationToken ct) {
            // One task is collected for each SD card or network share; disks of any other kind get
            // no task and never reach the result.
            IList<Task<Disk>> volumeTaskList = new List<Task<Disk>>();

            foreach (var diskLocal in disks) {
                // The SD card check comes first, so a disk flagged as both is validated as an SD
                // card.
                if (diskLocal.IsSDCard) {
                    // Each capability request starts here and runs concurrently with the others; a
                    // VapixException is turned into a null result, so one failing card drops only
                    // that card instead of failing the whole list.
                    Task<IList<FileSystemCapabilities>> capabilities = GetDiskCapabilitiesAsync(device.Address, device.Port, device.Credentials, diskLocal.Id, ct);

                    // If volume not supports ext4 it will not pass validation.
                    volumeTaskList.Add(capabilities.Then(result => HandleFilterDisksWithoutExt4Support(result, diskLocal)).Catch().Exception((VapixException e) => TaskBuilder.FromResult<Disk>(null)));
                } else if (diskLocal.IsNetworkShare) {
                    volumeTaskList.Add(TaskBuilder.FromResult(diskLocal)); // No need for extra validation. It will show up if it can be reached.
                } else {
                    // Such disks are only logged and are left out of the result.
                    Log.Warn("The disk with disk-id {0} is neither a SD card nor a network share. Device {1}:{2}", diskLocal.Id, device.Address, device.Port);
                }
            }

            // Returns an empty list early when no disk qualified for a task.
            if (!volumeTaskList.Any())
                return new List<Disk>();

            // Results come back in the same order as the tasks; a failure other than the handled
            // VapixException faults the whole call.
            var volumes = await Task.WhenAll(volumeTaskList);
            // Drops the null placeholders, so an SD card with ext4, an SD card without ext4 and a
            // network share give a list of the first card and the share.
            return volumes.Where(d => d != null).ToList();
        }
    }
}
