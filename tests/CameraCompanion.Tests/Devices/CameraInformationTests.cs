/*
 * Reads camera information and checks credentials against each camera of a StandInNetwork through
 * services resolved from StandInProgram. The information test compares each field with the
 * camera's own parameters. The other tests check that a wrong password raises
 * InvalidCredentialsException, and that the credentials verifier returns the suggested credential
 * the camera accepts or raises the same exception when it accepts none.
 */
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras.AddCameras.Private;
using CameraCompanion.Devices.Credentials;
using DeviceStandIn;
using Telvonex.Vapix;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class CameraInformationTests
    {
        [Fact]
        public async Task CameraTellsWhatItIsWithTheRightPassword()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                foreach (var camera in network.Cameras)
                {
                    var info = await program.Resolve<IParameterService>().GetCameraInfoAsync(camera.Address, camera.Port, camera.AdminCredentials, CancellationToken.None);

                    Assert.Equal(camera.SerialNumber, info.SerialNumber);
                    Assert.Equal(camera.Firmware, info.FirmwareVersion);
                    // The video source count is the number held in the camera's
                    // ImageSource.NbrOfSources parameter.
                    Assert.Equal(int.Parse(camera.GetParameter("ImageSource.NbrOfSources")), info.VideoSourceCount);
                    // PIR support needs only the sensitivity parameter to exist, whatever its
                    // value, while local storage needs the value yes.
                    Assert.Equal(camera.GetParameter("PIRSensor.Sensitivity") != null, info.HasPirSupport);
                    Assert.Equal(camera.GetParameter("Properties.LocalStorage.LocalStorage") == "yes", info.HasLocalStorage);
                    // One view area name per video source, in source order: two sources give the
                    // values of Image.I0.Name and Image.I1.Name.
                    Assert.Equal(
                        Enumerable.Range(0, info.VideoSourceCount).Select(index => camera.GetParameter("Image.I" + index + ".Name")),
                        info.ViewAreaNames);
                }
            }
        }

        [Fact]
        public async Task CameraRefusesAWrongPassword()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];

                var error = await Assert.ThrowsAsync<InvalidCredentialsException>(() => program.Resolve<IParameterService>()
                    .GetCameraInfoAsync(camera.Address, camera.Port, new NetworkCredential("root", "wrong"), CancellationToken.None));
                // Even with refused credentials, the exception names the camera by its serial
                // number.
                Assert.Equal(camera.SerialNumber, error.SerialNumber);
            }
        }

        [Fact]
        public async Task VerifierTriesEverySuggestedUserAndGivesTheOneTheCameraAccepts()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Device("5CF2A0100002");
                // The test expects this camera to accept only the second entry.
                var suggested = new[]
                {
                    new NetworkCredential("root", "wrong"),
                    new NetworkCredential("viewer", "viewerpass"),
                    new NetworkCredential("nobody", "pass")
                };

                var accepted = await program.Resolve<ICredentialsVerifier>().GetCorrectCredentialsAsync(camera.Address, camera.Port, suggested);

                // Same, not Equal: the verifier returns the caller's own instance.
                Assert.Same(suggested[1], accepted);
            }
        }

        [Fact]
        public async Task VerifierReportsInvalidCredentialsWhenTheCameraAcceptsNoneOfThem()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];
                var suggested = new[] { new NetworkCredential("root", "wrong"), new NetworkCredential("viewer", "wrong") };

                // When no suggestion works, the verifier raises rather than returning null.
                await Assert.ThrowsAsync<InvalidCredentialsException>(() =>
                    program.Resolve<ICredentialsVerifier>().GetCorrectCredentialsAsync(camera.Address, camera.Port, suggested));
            }
        }
    }
}
