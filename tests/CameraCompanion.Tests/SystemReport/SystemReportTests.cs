using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Menu.Private.SystemReport;
using CameraCompanion.Cameras;
using CameraCompanion.Tests.Devices;
using Common.Settings;
using DeviceStandIn;
using log4net;
using Telvonex.Log4NetLogger;
using Xunit;

namespace CameraCompanion.Tests.SystemReport
{
    /// <summary>
    /// The system report of the menu: a zip file with each camera's server report read from the stand-in cameras, the
    /// computer's reports and the program's own logs (the program's log4net configuration, writing into the application
    /// data folder's DebugLogs).
    /// </summary>
    public sealed class SystemReportTests : IDisposable
    {
        /// <summary>
        /// Field initializers run before the constructor body, so the network already exists when
        /// the program is built on it.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        /// <summary>
        /// A new Guid for each instance keeps the zip name unique between tests; the "N" format
        /// writes the Guid as 32 hex digits with no dashes.
        /// </summary>
        private readonly string reportFile = Path.Combine(Path.GetTempPath(), "cc-report-" + Guid.NewGuid().ToString("N") + ".zip");

        public SystemReportTests()
        {
            program = new StandInProgram(network);
            var logsFolder = Path.Combine(program.Resolve<IApplicationDataPath>().Value, "DebugLogs");
            // The program writes Logs/CameraCompanion.log through this activated configuration;
            // the configuration is activated before any test code runs, so the log covers the
            // whole report.
            Log4NetConfigurationTemplate.GetConfigurationTemplate("log4net.config", null).Resolve("CameraCompanion", logsFolder).Activate();
        }

        public void Dispose()
        {
            // The repository is reset before the program is disposed, so the next test's
            // configuration starts from an empty repository.
            LogManager.GetRepository(typeof(Log4NetConfiguration).Assembly).ResetConfiguration();
            program.Dispose();
            network.Dispose();
            // File.Delete does not throw when the file does not exist, which covers the test that
            // never writes reportFile.
            File.Delete(reportFile);
        }

        [Fact]
        public async Task TheReportHoldsEachCamerasServerReportAndTheProgramsLogs()
        {
            foreach (var camera in network.Cameras)
            {
                AddCamera(camera.SerialNumber, camera.Address, camera.Port);
            }

            // True asks for the camera reports, so each added camera should get its own entry
            // under Cameras/.
            Assert.True(await GenerateAsync(true));

            using (var zip = ZipFile.OpenRead(reportFile))
            {
                foreach (var camera in network.Cameras)
                {
                    // The entry name is built from a fixed prefix, the model, the model again and
                    // the serial, joined by underscores.
                    var report = Read(zip.Entries.Single(entry => entry.FullName == "Cameras/Telvonex " + camera.Model + "_" + camera.Model + "_" + camera.SerialNumber + ".txt"));
                    Assert.Contains("Serial number: " + camera.SerialNumber, report);
                    Assert.Contains("root.Properties.Firmware.Version=" + camera.Firmware, report);
                    Assert.Contains("root.Brand.ProdShortName=Telvonex " + camera.Model, report);
                    // Every user must be listed as name, colon, group, and every application as
                    // its name and version.
                    Assert.All(camera.Users, user => Assert.Contains(user.Name + ": " + user.Group, report));
                    Assert.All(camera.Applications, application => Assert.Contains(application.Name + " " + application.Version, report));
                }

                var log = Read(zip.Entries.Single(entry => entry.FullName == "Logs/CameraCompanion.log"));
                var remoteAccessCamera = network.Cameras.First(camera => camera.Applications.Any());
                Assert.Contains("Camera applications (ACAP) installed on device " + remoteAccessCamera.Address + ":" + remoteAccessCamera.Port + " are: " +
                                string.Join(", ", remoteAccessCamera.Applications.Select(application => application.Name)), log);
            }
        }

        [Fact]
        public async Task AnUnreachableCameraIsNotedAndTheOthersStillReported()
        {
            var reachable = network.Cameras[0];
            AddCamera(reachable.SerialNumber, reachable.Address, reachable.Port);
            AddCamera("00408C000000", "127.0.0.1", ClosedPort());

            // One unreachable camera does not fail the report.
            Assert.True(await GenerateAsync(true));

            using (var zip = ZipFile.OpenRead(reportFile))
            {
                var cameras = zip.Entries.Where(entry => entry.FullName.StartsWith("Cameras/", StringComparison.Ordinal)).ToList();
                // The unreachable camera's entry has NoContact in place of the model and the
                // serial twice.
                Assert.Contains("NoContact_00408C000000_00408C000000.txt", cameras.Select(entry => entry.Name));
                Assert.Contains("Serial number: " + reachable.SerialNumber, Read(cameras.Single(entry => entry.Name.EndsWith("_" + reachable.SerialNumber + ".txt"))));
            }
        }

        [Fact]
        public async Task WithoutCameraReportsOrTheWindowsToolsTheRestIsStillWritten()
        {
            AddCamera(network.Cameras[0].SerialNumber, network.Cameras[0].Address, network.Cameras[0].Port);

            // False leaves out the camera reports, yet the logs and the computer part are still
            // written.
            Assert.True(await GenerateAsync(false));

            using (var zip = ZipFile.OpenRead(reportFile))
            {
                var names = zip.Entries.Select(entry => entry.FullName).ToList();
                Assert.DoesNotContain(names, name => name.StartsWith("Cameras/", StringComparison.Ordinal));
                Assert.Contains("Logs/CameraCompanion.log", names);
                // Only off Windows are these entry names checked; on Windows the tools exist, and
                // their entries are not asserted here.
                if (!OperatingSystem.IsWindows())
                {
                    // ipconfig, dxdiag and the event log functions are not found here: each part leaves why instead of its report.
                    Assert.Contains("Computer/IpConfig.error", names);
                    Assert.Contains("Computer/DxDiag.error", names);
                    Assert.Contains("Computer/EventLogs.error", names);
                }
            }
        }

        [Fact]
        public async Task AZipFileThatCannotBeWrittenFailsTheReport()
        {
            // The random folder in the path is never created, so the zip file cannot be opened for
            // writing.
            var file = Path.Combine(Path.GetTempPath(), "cc-missing-" + Guid.NewGuid().ToString("N"), "report.zip");

            // Failure comes back as false rather than as an exception, and no partial file is left
            // behind.
            Assert.False(await program.Resolve<ISystemReportService>().GenerateSystemReportAsync(file, CancellationToken.None, false));
            Assert.False(File.Exists(file));
        }

        private Task<bool> GenerateAsync(bool includeCameraReports)
        {
            return program.Resolve<ISystemReportService>().GenerateSystemReportAsync(reportFile, CancellationToken.None, includeCameraReports);
        }

        /// <summary>Adds a camera to the site: the site's cameras are reached with the site's administrator and password.</summary>
        private void AddCamera(string serialNumber, string address, int port)
        {
            var name = network.Cameras.Where(camera => camera.SerialNumber == serialNumber).Select(camera => camera.Model).FirstOrDefault() ?? serialNumber;
            // Each call adds one camera under a new id; the empty credential and the zero are
            // passed as they stand.
            program.Resolve<ICameraService>().AddRange(new[] { new Camera(new CameraId(Guid.NewGuid()), name, address, port, serialNumber, new NetworkCredential(), 0) });
        }

        private static int ClosedPort()
        {
            // Port 0 lets the operating system pick a free loopback port. Stopping the listener
            // right after reading the port leaves that port closed, so connections to it are
            // refused.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static string Read(ZipArchiveEntry entry)
        {
            // Disposing the reader also disposes the entry stream that Open returned.
            using (var reader = new StreamReader(entry.Open()))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
