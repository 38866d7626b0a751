/*
 * Runs the full setup for a group of cameras that share one serial number, one awaited step after
 * another. Firmware comes first. Network, time, capture frequency, web parameters and audio then
 * run on the first camera of the group, while the status, disk and stream-profile steps receive
 * the whole group. The disks returned by the disk step feed the stream-profile step, and the admin
 * account is set last. Every camera in the group gets the same success or failure result, and Done
 * is reported whatever happens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Vapix.Disks;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.MotionDetection;
using Telvonex.Vapix;
using Telvonex.Web.Firmware;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
    internal class InstallSequence : IInstallSequence
    {
        private readonly IUserInstallation userInstallation;
        private readonly IDiskInstallation diskInstallation;
        private readonly ITimeInstallation timeInstallation;
        private readonly IStatusInstallation statusInstallation;
        private readonly IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation;
        private readonly ICaptureFrequencyInstallation frequencyInstallation;
        private readonly IDnsInstallation dnsInstallation;
        private readonly IAudioInstallation audioInstallation;
        private readonly IInitialWebGuiParametersInstallation initialWebGuiParametersInstallation;
        private readonly IFirmwareInstallation firmwareInstallation;
        private readonly IVmdUpgrader vmdUpgrader;
        private readonly IRemoteAccessInstallation remoteAccessInstallation;

        public InstallSequence(IUserInstallation userInstallation, IDiskInstallation diskInstallation,
            IDnsInstallation dnsInstallation, ITimeInstallation timeInstallation,
            IStatusInstallation statusInstallation, IStreamProfileActionRuleInstallation streamProfileActionRuleInstallation,
            ICaptureFrequencyInstallation frequencyInstallation, IAudioInstallation audioInstallation, IInitialWebGuiParametersInstallation initialWebGuiParametersInstallation,
            IFirmwareInstallation firmwareInstallation, IVmdUpgrader vmdUpgrader, IRemoteAccessInstallation remoteAccessInstallation)
        {
            this.userInstallation = userInstallation;
            this.diskInstallation = diskInstallation;
            this.dnsInstallation = dnsInstallation;
            this.timeInstallation = timeInstallation;
            this.statusInstallation = statusInstallation;
            this.streamProfileActionRuleInstallation = streamProfileActionRuleInstallation;
            this.frequencyInstallation = frequencyInstallation;
            this.audioInstallation = audioInstallation;
            this.initialWebGuiParametersInstallation = initialWebGuiParametersInstallation;
            this.firmwareInstallation = firmwareInstallation;
            this.vmdUpgrader = vmdUpgrader;
            this.remoteAccessInstallation = remoteAccessInstallation;
        }

        /// <summary>
        /// Exceptions other than CameraInstallException and NoContactException are not caught; they
        /// leave this method after the finally block has run. The cancellation token reaches only
        /// the firmware step.
        /// </summary>
        public async Task<IEnumerable<CameraResult>> SetupSequenceAsync(IEnumerable<InstallCamera> camerasSameSerial, string password, Product productFirmware, Action<InstallationStatus, InstallCamera> reportStatus, CancellationToken cancelFirmwareInstallationToken)
        {
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            // An empty group is rejected here because First() below needs at least one camera.
            Parameter.Requires(camerasSameSerial.Any(), nameof(camerasSameSerial));
            Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));
            // Single-device steps and all status reports use this first camera to stand for its
            // whole serial number.
            var device = camerasSameSerial.First();
            Log.Info("Starting install sequence for: {0}", device);
            try
            {
                await firmwareInstallation.InstallFirmwareAsync(device, productFirmware, reportStatus, cancelFirmwareInstallationToken);
                await dnsInstallation.InstallDnsAsync(device);
                await timeInstallation.InstallTimeAsync(device);
                await frequencyInstallation.InstallCaptureFrequencyAsync(device);
                await initialWebGuiParametersInstallation.SetParametersAsync(device);
                await audioInstallation.InstallAudioAsync(device);
                await statusInstallation.InstallStatusAsync(camerasSameSerial);
                // Status reports bracket the disk step: FormatSdCard before it and Configuration
                // after it.
                reportStatus(InstallationStatus.FormatSdCard, device);
                // The result is kept because the stream-profile step below needs the installed
                // disks.
                var disks = await diskInstallation.InstallDisksAsync(camerasSameSerial);
                reportStatus(InstallationStatus.Configuration, device);
                await vmdUpgrader.UpgradeToVmd3Async(device.ToVapixCamera(), CancellationToken.None);
                await streamProfileActionRuleInstallation.InstallAsync(camerasSameSerial, disks);
                await remoteAccessInstallation.InstallRemoteAccessAsync(device, password, CancellationToken.None);
                // The admin account is the final step, so it is not reached if any earlier step
                // throws.
                await userInstallation.InstallAdminAsync(device, password);
                // ToList builds the results once, so callers enumerate fixed objects rather than a
                // fresh projection each time.
                return camerasSameSerial.Select(installCamera => new CameraResult(true, installCamera)).ToList();
            }
            catch (CameraInstallException e)
            {
                Log.Warn("Install error on device: {0}, {1}", device, e);
                return camerasSameSerial.Select(installCamera => new CameraResult(false, installCamera)).ToList();
            }
            catch (NoContactException e)
            {
                Log.Warn("Install error on device: {0}, {1}", device, e);
                return camerasSameSerial.Select(installCamera => new CameraResult(false, installCamera)).ToList();
            }
            finally
            {
                // This runs on success, on a caught failure and on an uncaught exception alike, so
                // the caller gets Done for the first camera in each case.
                reportStatus(InstallationStatus.Done, device);
                Log.Info("Install sequence completed for: {0})", device);
            }
        }
    }
}
