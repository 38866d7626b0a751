using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Xunit;

namespace CameraCompanion.Tests.ProductUpdates
{
    public class ProductUpdatesTests
    {
        [Fact]
        public async Task ANewerVersionOnTheUpdateServerIsReported()
        {
            using (var program = new UpdatesProgram())
            {
                var current = program.CurrentVersion;
                // The languages are a comma-separated list, so the newer version applies because
                // the current language is one of the two entries.
                program.WriteUpdateInfo(
                    Tuple.Create(current, program.CurrentLanguage),
                    Tuple.Create(new Version(current.Major, current.Minor + 1, 0, 0), "xx," + program.CurrentLanguage));
                var service = program.Resolve<IProductUpdatesService>();
                var announced = new List<NewUpdateEventArgs>();
                service.NewUpdateAvailable += (sender, e) => announced.Add(e);

                // Passing true marks the check as started by the user, which the event then
                // reports.
                var result = await service.CheckForUpdateAsync(true, CancellationToken.None);

                Assert.Equal(UpdateResult.NewVersionExists, result);
                Assert.True(Assert.Single(announced).IsUpdateInitiatedByUser);
                var request = Assert.Single(program.Server.Requests);
                Assert.Contains("current=" + current, request);
                Assert.Contains("lang=" + program.CurrentLanguage, request);
                // The first check ends its request with "&initial", and a successful check then
                // clears the initial flag.
                Assert.EndsWith("&initial", request);
                Assert.False(program.Resolve<IIsInitialUpdateCheckSettings>().Value);
            }
        }

        [Fact]
        public async Task AnEqualVersionAndANewerOneInAnotherLanguageAreUpToDate()
        {
            using (var program = new UpdatesProgram())
            {
                var current = program.CurrentVersion;
                program.WriteUpdateInfo(
                    Tuple.Create(current, program.CurrentLanguage),
                    Tuple.Create(new Version(current.Major + 1, 0, 0, 0), "xx"));
                var service = program.Resolve<IProductUpdatesService>();
                var announced = 0;
                service.NewUpdateAvailable += (sender, e) => announced++;

                var result = await service.CheckForUpdateAsync(true, CancellationToken.None);

                Assert.Equal(UpdateResult.UpToDate, result);
                Assert.Equal(0, announced);
                // After a successful check, the next request is no longer the initial one.
                await service.CheckForUpdateAsync(true, CancellationToken.None);
                Assert.DoesNotContain("initial", program.Server.Requests.Last());
            }
        }

        [Fact]
        public async Task AnUnreachableServerIsNoContactAndTheNextCheckIsStillTheInitialOne()
        {
            using (var program = new UpdatesProgram())
            {
                // The address is a template whose placeholders are filled with the current
                // version, the operating system and the language, and the port has nothing
                // listening on it.
                program.SetUpdateServerAddress("http://127.0.0.1:" + ClosedPort() + "/r?current={0}&os={1}&lang={2}");
                var before = DateTime.UtcNow;

                var result = await program.Resolve<IProductUpdatesService>().CheckForUpdateAsync(false, CancellationToken.None);

                Assert.Equal(UpdateResult.NoContact, result);
                // A failed contact leaves the initial flag set but still records when the check
                // was made.
                Assert.True(program.Resolve<IIsInitialUpdateCheckSettings>().Value);
                Assert.True(program.Resolve<IUpdateCheckPerformedSetting>().Value >= before);
            }
        }

        /// <summary>
        /// The inputs are an empty file, unclosed XML, a version that is not a number, and a
        /// product with no LatestUpdate attribute and no versions.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData("<Product LatestUpdate=\"2026-11-30\"><ProductVersions>")]
        [InlineData("<Product LatestUpdate=\"2026-11-30\"><ProductVersions><ProductVersion Version=\"two\" ReleaseDate=\"2026-11-30\" Languages=\"en\" /></ProductVersions></Product>")]
        [InlineData("<Product><ProductVersions /></Product>")]
        public async Task AMalformedUpdateInformationFileIsAnError(string content)
        {
            using (var program = new UpdatesProgram())
            {
                program.WriteUpdateInfo(content);

                var result = await program.Resolve<IProductUpdatesService>().CheckForUpdateAsync(true, CancellationToken.None);

                Assert.Equal(UpdateResult.Error, result);
                // A check that fails to parse does not count as the initial check having been
                // made.
                Assert.True(program.Resolve<IIsInitialUpdateCheckSettings>().Value);
            }
        }

        [Fact]
        public async Task ACanceledCheckIsCanceled()
        {
            using (var program = new UpdatesProgram())
            using (var cts = new CancellationTokenSource())
            {
                program.WriteUpdateInfo(Tuple.Create(program.CurrentVersion, program.CurrentLanguage));
                // The token is canceled before the call, and the check reports Canceled instead of
                // throwing.
                cts.Cancel();

                var result = await program.Resolve<IProductUpdatesService>().CheckForUpdateAsync(true, cts.Token);

                Assert.Equal(UpdateResult.Canceled, result);
            }
        }

        /// <summary>
        /// Binding to port 0 lets the operating system choose a free port. Stopping the listener
        /// leaves that port with nothing listening when it is returned.
        /// </summary>
        private static int ClosedPort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
