/*
 * Reads and writes the NTP server of every known camera through the device NTP service, treating
 * cameras that share a serial number as one device. Reads start one request per device, wait for
 * all of them and fold the per-device configs into a single NtpSettings summary. Writes do the
 * same, then map each device whose set call returned false back to its cameras.
 * SetDefaultNtpServerAsync is a custom set using the injected server setting's value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Cameras;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp
{
    /// <summary>
    /// Service which handles NTP settings for all cameras.
    /// </summary>
    internal class NtpService : INtpService
    {
        private readonly ICameraService cameraService;

        private readonly IDeviceNtpService deviceNtpService;

        private readonly INtpServerSetting ntpServerSetting;

        public NtpService(INtpServerSetting ntpServerSetting, ICameraService cameraService, IDeviceNtpService deviceNtpService)
        {
            this.ntpServerSetting = ntpServerSetting;
            this.cameraService = cameraService;
            this.deviceNtpService = deviceNtpService;
        }

        public async Task<NtpSettings> GetNtpSettingsAsync(CancellationToken ct)
        {
            // All tasks are started before any is awaited, so the devices are queried
            // concurrently; if one faults, awaiting Task.WhenAll rethrows and nothing is merged.
            var ntpConfigTasks = new List<Task<DeviceNtpConfig>>();
            foreach (var device in this.GetDevices())
            {
                ntpConfigTasks.Add(this.deviceNtpService.GetNtpSettingsAsync(device, ct));
            }

            var result = await Task.WhenAll(ntpConfigTasks);
            return MergeNtpResult(result);
        }

        public Task<NtpOperationResult> SetDefaultNtpServerAsync(CancellationToken ct)
        {
            return this.SetCustomNtpServerAsync(this.ntpServerSetting.Value, ct);
        }

        /// <summary>
        /// Updates the NTP settings for all cameras.
        /// </summary>
        /// <param name="address">
        /// Custom NTP server's address.
        /// </param>
        /// <returns>
        /// A <see cref="NtpOperationResult"/> which contains the cameras whose NTP server could not be set.
        /// </returns>
        public async Task<NtpOperationResult> SetCustomNtpServerAsync(string address, CancellationToken ct)
        {
            Log.Info("Setting NTP server to: {0}", address);
            // Pairing each device with its own set task lets the false results be traced back to
            // that device's address and port after the await.
            var results = this.GetDevices().ToDictionary(
                device => device,
                device => this.deviceNtpService.SetNtpServerAsync(device, address, ct));

            var result = await Task.WhenAll(results.Values);
            return this.GetNtpOperationResult(results);
        }

        private NtpOperationResult GetNtpOperationResult(Dictionary<VapixDevice, Task<bool>> results)
        {
            var cameras = new List<Camera>();
            // Reading Result does not block because all tasks were already awaited by the caller;
            // a false value marks a failed device.
            foreach (var result in results.Where(task => !task.Value.Result))
            {
                // Every camera whose address and port match the failed device is reported, not
                // only the one the device was built from.
                cameras.AddRange(
                    this.cameraService.Cameras.Where(
                        camera => camera.Address == result.Key.Address && camera.Port == result.Key.Port));
            }

            return new NtpOperationResult(cameras);
        }

        private IEnumerable<VapixDevice> GetDevices()
        {
            // Comparing serial numbers keeps a camera listed twice from being queried or set
            // twice; the query is lazy, so each call re-reads the camera list.
            return
                this.cameraService.Cameras.Distinct(
                    (camera1, camera2) => camera1.SerialNumber == camera2.SerialNumber)
                    .Select(device => new VapixDevice(device.Address, device.Port, device.Credentials));
        }

        private static NtpSettings MergeNtpResult(IEnumerable<DeviceNtpConfig> ntpResults)
        {
            // Unconfigured devices are ignored; if none are configured, All over the empty list is
            // true and default NTP is reported.
            var configuredNtpResults = ntpResults.Where(result => result.IsConfigured).ToList();
            if (configuredNtpResults.All(result => result.IsUsingDefaultNtp))
            {
                Log.Info("Cameras are using default NTP server");
                return new NtpSettings(isUsingDefaultNtp: true);
            }

            // Order matters: this differing-address case must precede the same-address one. For
            // example, custom addresses x, y, x give two distinct values, so all flags are false
            // and x, the first, is returned.
            if (configuredNtpResults.All(result => result.IsUsingCustomNtp)
                && configuredNtpResults.Distinct((r1, r2) => r1.CustomNtpAddress == r2.CustomNtpAddress).Count() > 1)
            {
                Log.Info("Cameras are using different custom NTP servers");
                var firstCameraNtpAddress =
                    configuredNtpResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                return new NtpSettings(isUsingDefaultNtp: false, isUsingCustomNtp: false,
                    isUsingSameCustomNtp: false,
                    customNtpAddress: firstCameraNtpAddress);
            }

            if (configuredNtpResults.All(result => result.IsUsingCustomNtp))
            {
                var ntpAddress = configuredNtpResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                Log.Info("Cameras are using custom NTP server: {0}", ntpAddress);
                return new NtpSettings(isUsingDefaultNtp: false, isUsingCustomNtp: true, isUsingSameCustomNtp: true,
                    customNtpAddress: ntpAddress);
            }

            // Reached when configured devices are neither all default nor all custom; the first
            // custom address is reported with every flag false.
            if (configuredNtpResults.Any(result => result.IsUsingCustomNtp))
            {
                Log.Info("Cameras are using both default and custom NTP servers");
                var ntpAddress = configuredNtpResults.First(result => result.IsUsingCustomNtp).CustomNtpAddress;
                return new NtpSettings(isUsingDefaultNtp: false, customNtpAddress: ntpAddress);
            }

            // No configured device uses a custom server and not all use the default, so no flag
            // and no address is set.
            return new NtpSettings(isUsingDefaultNtp: false);
        }
    }
}
