/*
 * Installs a batch of cameras. Firmware is downloaded once per serial number. One install sequence
 * then runs per serial-number group, all in parallel, and the method returns the cameras whose
 * sequence failed. Every group shares the same password, firmware list, status callback and token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Web.Firmware;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
	internal class InstallService : IInstallService
	{
		private readonly IInstallSequence installSequence;
	    private readonly IFirmwareInstallation firmwareInstallation;

	    public InstallService(IInstallSequence installSequence, IFirmwareInstallation firmwareInstallation)
		{
			this.installSequence = installSequence;
			this.firmwareInstallation = firmwareInstallation;
		}

		public async Task<InstallResult> InstallCamerasAsync(IEnumerable<InstallCamera> cameras, string password, IEnumerable<Product> productFirmwareList, Action<InstallationStatus, InstallCamera> reportStatus, CancellationToken skipDownloadToken)
		{
			Parameter.RequiresNotNull(cameras, nameof(cameras));
			Parameter.Requires(cameras.Any(), nameof(cameras));
			Parameter.RequiresNotNullOrWhiteSpace(password, nameof(password));
		    Log.Info("Installing {0} camera(s)", cameras.Count());

			// Cameras with the same serial number form one group and are installed together by a
			// single sequence.
			var camerasSameSerial = cameras.GroupBy(i => i.SerialNumber).ToList();
		    await firmwareInstallation.DownloadFirmwaresAsync(cameras.Distinct((c1, c2) => c1.SerialNumber == c2.SerialNumber) , productFirmwareList, reportStatus, skipDownloadToken);

            // A cancelled download is reported for every camera, yet installs still continue below
            // with the same token.
            if (skipDownloadToken.IsCancellationRequested)
            {
                foreach (var camera in cameras)
                {
                    reportStatus(InstallationStatus.DownloadCanceled, camera);
                }
            }

            var cameraTasks = camerasSameSerial.Select(sameSerial =>
            {
                // Firmware is chosen by matching the group's first model name to Product.Name;
                // with no match, FirstOrDefault passes null.
                return installSequence.SetupSequenceAsync(sameSerial, password,
                        productFirmwareList.FirstOrDefault(p => sameSerial.First().ModelName == p.Name), reportStatus,
                        skipDownloadToken);
            }).ToList();

		    // All groups run concurrently. If a sequence throws, this await rethrows and no result
		    // is returned.
		    await Task.WhenAll(cameraTasks);

            Log.Info("All installs completed");
            // Result is read only after WhenAll has completed, so it does not block. Only failed
            // cameras are listed, so the list is empty when all succeed.
            return new InstallResult(cameraTasks.SelectMany(t => t.Result).Where(result => !result.IsSuccessful).Select(r => r.Camera).ToList());
		}
	}
}
