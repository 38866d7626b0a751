/*
 * Sets a camera's capture frequency from the current location. A VapixException from that request
 * becomes a CameraInstallException, so the install sequence marks the camera as failed.
 */
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.SetupWizard.InstallCameras.Private.CaptureFrequency;

namespace CameraCompanion.SetupWizard.InstallCameras.Private
{
	internal class CaptureFrequencyInstallation : ICaptureFrequencyInstallation
	{
		private readonly ICaptureFrequencyService captureFrequencyService;
	    private readonly ILocationService locationService;

	    public CaptureFrequencyInstallation(ICaptureFrequencyService captureFrequencyService, ILocationService locationService)
		{
			this.captureFrequencyService = captureFrequencyService;
		    this.locationService = locationService;
		}

		public Task InstallCaptureFrequencyAsync(InstallCamera camera)
        {
            Log.Info("Preparing to set capture frequency for location: {0} on camera {1}", locationService.GetCurrentLocation(), camera);
            // The location is looked up again here rather than reused from the log line. The
            // returned task carries the wrapped exception to the caller instead of logging it.
            return captureFrequencyService.SetCaptureFrequencyAsync(camera.ToVapixDevice(), locationService.GetCurrentLocation()).Catch()
                    .ExceptionAndThrow<VapixException>(e => { throw new CameraInstallException("Failed to set up capture frequency.", e); });
		}
	}
}
