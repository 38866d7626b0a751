/*
 * Configures a camera's clock through chained VAPIX parameter calls. The sync source is set to
 * None first. The POSIX time zone and DST flag are then written, unless the camera already reports
 * a zone the converter accepts. An NTP server is written only when the camera lacks one, and the
 * sync source is finally set to NTP. Host values come from the time source, the registry helper
 * and the NTP server setting. A VapixException from the chain, or a cancellation, reaches the
 * caller as CameraInstallException.
 */
namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    using System;
    using System.Collections.Specialized;
    using System.Threading.Tasks;

    using global::Common.OS;
    using global::Common.Settings;
    using global::Common.System;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.Core.Threading;
    using Telvonex.Vapix;
    using Telvonex.Vapix.DateAndTime;
    using Parameters = Telvonex.Vapix.Parameters;

    using CameraCompanion.Cameras;
    using CameraCompanion.Devices.Parameters;

    internal class TimeInstallation : ITimeInstallation
    {
        private readonly ITimeSource timeSource;
        private readonly IDeviceParamClient paramClient;
        private readonly IDateClient dateClient;
        private readonly IPosixTimeConverter posixTimeConverter;
        private readonly IRegistryHelper registryHelper;
        private readonly INtpServerSetting ntpServerSetting;

        /// <summary>
        /// Shared static collection holding only the sync source entry, sent as the first step.
        /// </summary>
        private static readonly NameValueCollection ManualTimeParameters = new NameValueCollection
        {
            { Parameters.Time.SyncSource, "None" }
        };

        /// <summary>
        /// Sent last, after the time zone and NTP server steps have run.
        /// </summary>
        private static readonly NameValueCollection NtpTimeParameters = new NameValueCollection
        {
            { Parameters.Time.SyncSource, "NTP" }
        };

        public TimeInstallation(
            ITimeSource timeSource,
            IDeviceParamClient paramClient,
            IDateClient dateClient,
            IPosixTimeConverter posixTimeConverter,
            IRegistryHelper registryHelper,
            INtpServerSetting ntpServerSetting)
        {
            this.timeSource = timeSource;
            this.paramClient = paramClient;
            this.dateClient = dateClient;
            this.posixTimeConverter = posixTimeConverter;
            this.registryHelper = registryHelper;
            this.ntpServerSetting = ntpServerSetting;
        }

        public Task InstallTimeAsync(InstallCamera camera)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Log.Info("Configuring date and time on camera: {0}", camera);

            // The device built here is passed to every step of the chain.
            VapixDevice device = camera.ToVapixDevice();

            // Steps chained with Then run in order. So the manual clock write in
            // ConfigureNtpIfNotValidAsync happens while the sync source is None, and NTP is only
            // switched on after its server is written.
            Task installTask = this.SetSyncSourceToNoneAsync(device)
                .Then(() => this.InstallTimeZoneIfNotInstalledAsync(device))
                .Then(() => this.InstallNtpServerAsync(device))
                .Then(() => this.SetSyncSourceToNtpAsync(device))
                .Then(() => Log.Info("Date and time configuration finished on camera: {0}", camera));

            // The handler throws rather than returns, so a VapixException from any step becomes
            // CameraInstallException, with only the original message logged.
            return installTask
                .Catch()
                .ExceptionAndThrow<VapixException>(
                    e =>
                    {
                        Log.Warn("Error when asking for time on camera: {0}. Message: {1}", camera, e.Message);
                        throw new CameraInstallException("Failed to set date and time.");
                    })
                .Canceled(() => { throw new CameraInstallException("Canceled when setting date and time."); });
        }

        private Task SetSyncSourceToNoneAsync(VapixDevice device)
        {
            return this.paramClient.SetParametersAsync(device, ManualTimeParameters);
        }

        private Task InstallTimeZoneIfNotInstalledAsync(VapixDevice device)
        {
            Log.Info("Install time zone for device: {0}:{1}", device.Address, device.Port);

            // A VapixException on this read is logged here with the device address and port.
            return this.paramClient.GetParametersAsync(device, new[] { Parameters.Time.POSIXTimeZone })
                .Then(response => this.HandleGetTimeZoneResponseAsync(response, device))
                .Catch()
                .ExceptionAndThrow<VapixException>(
                    e =>
                    {
                        Log.Warn(
                            "Failed to get the time zone parameter for device: {0}:{1}.",
                            device.Address,
                            device.Port);
                    });
        }

        private Task InstallNtpServerAsync(VapixDevice device)
        {
            // Both servers are read in one request so ConfigureNtpIfNotValidAsync can prefer the
            // volatile one.
            return this.paramClient.GetParametersAsync(
                    device,
                    new[] { Parameters.Time.NTP.VolatileServer, Parameters.Time.NTP.Server })
                .Then(parameters => this.ConfigureNtpIfNotValidAsync(parameters, device))
                .Catch()
                .ExceptionAndThrow<VapixException>(
                    e =>
                    {
                        Log.Warn(
                            "Failed to get the ntp server address parameter for device: {0}:{1}.",
                            device.Address,
                            device.Port);
                    });
        }

        private Task SetSyncSourceToNtpAsync(VapixDevice device)
        {
            return this.paramClient.SetParametersAsync(device, NtpTimeParameters);
        }

        private Task HandleGetTimeZoneResponseAsync(NameValueCollection result, VapixDevice device)
        {
            // A zone the converter accepts skips the write. A rejected zone, or a missing one
            // after a warning, falls through so that zone and DST are both rewritten.
            if (result[Parameters.Time.POSIXTimeZone] != null)
            {
                bool isTimeZoneSet = this.posixTimeConverter.HasCorrectId(result[Parameters.Time.POSIXTimeZone]);
                if (isTimeZoneSet)
                {
                    Log.Info(
                        "Time zone for device: {0}:{1}, was already set in previous installation, no changes.",
                        device.Address,
                        device.Port);
                    // The completed task lets the chain go on to the NTP step with no device call.
                    return TaskBuilder.FromIsCompleted();
                }
            }
            else
            {
                Log.Warn(
                    "The time zone parameter for device: {0}:{1} has no value.",
                    device.Address,
                    device.Port);
            }

            return this.SetTimeZoneAndDtsAsync(device);
        }

        private Task SetStaticNtpServerAsync(VapixDevice device)
        {
            var parameterList = new NameValueCollection();
            Log.Info("Set NTP server for device: {0}:{1}", device.Address, device.Port);

            // The server from the setting and ObtainFromDHCP set to no go out in one request.
            parameterList.Add(Parameters.Time.NTP.Server, this.ntpServerSetting.Value);
            parameterList.Add(Parameters.Time.ObtainFromDHCP, "no");

            return this.paramClient.SetParametersAsync(device, parameterList);
        }

        private Task SetTimeZoneAndDtsAsync(VapixDevice device)
        {
            var parameterList = new NameValueCollection();
            // DST is enabled only when the host registry option is on and the host's local zone
            // has daylight saving. For example, the option on but a zone without DST still sends
            // no.
            if (this.registryHelper.IsAutomaticallyAdjustClockForDstEnabled()
                && this.timeSource.LocalTimeZoneInfo.SupportsDaylightSavingTime)
            {
                Log.Info("Enable automatically adjust clock for DTS for camera: {0}:{1}", device.Address, device.Port);
                parameterList.Add(Parameters.Time.DST.Enabled, "yes");
            }
            else
            {
                Log.Info(
                    "Disable automatically adjust clock for DTS for device: {0}:{1}",
                    device.Address,
                    device.Port);
                parameterList.Add(Parameters.Time.DST.Enabled, "no");
            }

            // Built from the host's local zone and the current UTC time, then sent with the DST
            // flag in one request.
            string posixTimeZone =
                this.posixTimeConverter.CreatePosixString(this.timeSource.LocalTimeZoneInfo, this.timeSource.GetUtcTime());
            parameterList.Add(Parameters.Time.POSIXTimeZone, posixTimeZone);
            Log.Info("Set time zone for device: {0}:{1}", device.Address, device.Port);

            return this.paramClient.SetParametersAsync(device, parameterList);
        }

        private async Task ConfigureNtpIfNotValidAsync(NameValueCollection result, VapixDevice device)
        {
            // The stored server is used only when the volatile one is null, empty or whitespace.
            string ntpServerInUse = result[Parameters.Time.NTP.VolatileServer];
            if (string.IsNullOrWhiteSpace(ntpServerInUse))
            {
                ntpServerInUse = result[Parameters.Time.NTP.Server];
            }

            // With no usable server (blank, or the fixed unset value compared here), the camera
            // clock is set from the host's UTC time before the static server is written. For
            // example, volatile and stored both blank take this path, while a blank volatile with
            // any stored name does not.
            if (string.IsNullOrWhiteSpace(ntpServerInUse) || string.Equals(ntpServerInUse, "0.0.0.0"))
            {
                Log.Info("Set date and time for device: {0}:{1}", device.Address, device.Port);
                await this.dateClient.SetDateAndTimeAsync(device, this.timeSource.GetUtcTime());

                await this.SetStaticNtpServerAsync(device);
                return;
            }

            // Any other value, from either parameter, is left as it is.
            Log.Info(
                "Camera already uses Ntp server: {0}, for device: {1}:{2}, no changes made",
                ntpServerInUse,
                device.Address,
                device.Port);
        }
    }
}
