/*
 * Reads a device's time sync source and NTP server in one parameter request. It reports whether
 * the device uses NTP, and whether the server equals the program's default server setting. Setting
 * a server writes the sync source, server and DHCP flag in one request. VAPIX failures are logged,
 * not thrown: reading yields a configuration that is not configured, setting yields false.
 */
using System;
using System.Collections.Specialized;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Devices.Parameters;
using Time = Telvonex.Vapix.Parameters.Time;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Commands.Private.Ntp.Private
{
    /// <summary>
    /// Reads and sets a device's NTP server through its Time parameters.
    /// </summary>
    internal class DeviceNtpService : IDeviceNtpService
    {
        private const string NtpSyncSource = "NTP";
        private readonly IDeviceParamClient paramClient;
        private readonly INtpServerSetting ntpServerSetting;

        public DeviceNtpService(IDeviceParamClient paramClient, INtpServerSetting ntpServerSetting)
        {
            this.paramClient = paramClient;
            this.ntpServerSetting = ntpServerSetting;
        }

        public async Task<DeviceNtpConfig> GetNtpSettingsAsync(VapixDevice device, CancellationToken ct)
        {
            NameValueCollection parameters;
            try
            {
                parameters = await paramClient.GetParametersAsync(device, new[] { Time.SyncSource, Time.NTP.Server }, ct);
            }
            catch (VapixException e)
            {
                Log.Warn("Could not read the NTP settings of {0}: {1}", device, e.Message);
                // A failed read counts as not configured and not default, with no custom address.
                return new DeviceNtpConfig(false, false, null);
            }

            var server = parameters[Time.NTP.Server];
            var isConfigured = string.Equals(parameters[Time.SyncSource], NtpSyncSource, StringComparison.OrdinalIgnoreCase)
                && !string.IsNullOrWhiteSpace(server) && server != "0.0.0.0";
            // Compared in any case. A match makes DeviceNtpConfig drop the custom address.
            var isDefault = string.Equals(server, ntpServerSetting.Value, StringComparison.OrdinalIgnoreCase);
            return new DeviceNtpConfig(isConfigured, isDefault, server);
        }

        public async Task<bool> SetNtpServerAsync(VapixDevice device, string address, CancellationToken ct)
        {
            // The three parameters go to the device together. Taking the time from DHCP is set to
            // no alongside the server.
            var parameters = new NameValueCollection
            {
                { Time.SyncSource, NtpSyncSource },
                { Time.NTP.Server, address },
                { Time.ObtainFromDHCP, "no" }
            };
            try
            {
                await paramClient.SetParametersAsync(device, parameters, ct);
                return true;
            }
            catch (VapixException e)
            {
                Log.Warn("Could not set the NTP server of {0}: {1}", device, e.Message);
                return false;
            }
        }
    }
}
