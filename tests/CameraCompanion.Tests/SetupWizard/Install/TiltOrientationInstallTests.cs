/*
 * Runs the whole install through IInstallService on two fisheye cameras: one gets Desk as its
 * chosen tilt orientation, the other has no choice and already holds -90. The result must list no
 * failed camera; afterwards the first camera must read 90 and the second must keep -90.
 * ITiltOrientationService, reached as the admin user with the site password, must then find no
 * camera left to ask, which shows that the written value counts as set.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.SetupWizard;
using CameraCompanion.SetupWizard.InstallCameras;
using CameraCompanion.SetupWizard.TiltOrientationSelection.Private;
using CameraCompanion.Tests.SignIn;
using DeviceStandIn;
using Telvonex.Dewarp;
using Telvonex.Web.Firmware;
using Xunit;

namespace CameraCompanion.Tests.SetupWizard.Install
{
    /// <summary>
    /// The tilt orientation the setup wizard's tilt page chose for a fisheye camera, written by the install on the stand-in
    /// camera.
    /// </summary>
    public sealed class TiltOrientationInstallTests : IDisposable
    {
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly WebServices webServices = new WebServices();
        private readonly WebServicesProgram program;

        public TiltOrientationInstallTests()
        {
            // Assigned here because it is built from webServices, and a field initialiser cannot
            // read another instance field.
            program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
        }

        public void Dispose()
        {
            program.Dispose();
            webServices.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheChosenTiltOrientationIsOnTheInstalledCameraAndACameraWithNoneChosenKeepsItsOwn()
        {
            // The empty string gives this camera no tilt orientation before the install.
            var chosen = Fisheye(network.Cameras[0], string.Empty);
            var kept = Fisheye(network.Cameras[2], "-90");
            var desk = InstallStepsTests.ToInstallCamera(chosen);
            // Only this camera is given a choice; the second InstallCamera gets no tilt
            // orientation set in this test.
            desk.TiltOrientation = TiltOrientation.Desk;

            var result = await program.Resolve<IInstallService>().InstallCamerasAsync(new[] { desk, InstallStepsTests.ToInstallCamera(kept) },
                "site-secret", Enumerable.Empty<Product>(), (status, camera) => { }, CancellationToken.None);

            Assert.Empty(result.FailedCameras);
            // The Desk choice is written to I0 as 90.
            Assert.Equal("90", chosen.GetParameter("ImageSource.I0.CameraTiltOrientation"));
            Assert.Equal("-90", kept.GetParameter("ImageSource.I0.CameraTiltOrientation"));
            var asked = await program.Resolve<ITiltOrientationService>().GetUnsetDevicesAsync(new[] { Chosen(chosen) }, CancellationToken.None);
            Assert.Empty(asked);
        }

        private static StandInDevice Fisheye(StandInDevice camera, string tiltOrientation)
        {
            camera.SetParameter("Properties.Image.Dewarp", "yes");
            camera.SetParameter("ImageSource.I0.CameraTiltOrientation", tiltOrientation);
            return camera;
        }

        private static WizardCamera Chosen(StandInDevice device)
        {
            // The camera is reached as ACCAdmin with "site-secret", the password the install was
            // given for the site.
            return new WizardCamera(device.Model, device.Address, device.Port, device.SerialNumber, new System.Net.NetworkCredential("ACCAdmin", "site-secret"),
                0, device.Model, false, false, false, device.Firmware, null, false);
        }
    }
}
