/*
 * Two WebServicesPrograms sign in to the same WebServices account, each with its own application
 * data. The first adds a site "Office" with two cameras and uploads it with SynchronizeAsync. The
 * second downloads it by listing sites with SynchronizeAsync, making Office current, and then
 * calling SynchronizeCurrentSiteAsync. Describe turns cameras into strings of serial number, video
 * source index, name, address and port, so the two copies can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.SignIn.OAuth;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.Tests.SignIn;
using Xunit;

namespace CameraCompanion.Tests.Sites.InternetSites
{
    /// <summary>
    /// A site synchronized with the internet-site service by two installations of the program signed in with the same
    /// account, each with its own application data.
    /// </summary>
    public sealed class InternetSiteSyncTests : IDisposable
    {
        /// <summary>
        /// A fresh account folder for each test, since xUnit makes a new instance per test; Dispose
        /// deletes it.
        /// </summary>
        private readonly WebServices webServices = new WebServices();

        public void Dispose()
        {
            webServices.Dispose();
        }

        [Fact]
        public async Task ASiteUploadedAndDownloadedAgainHasTheSameCameras()
        {
            using (var first = await SignedInAsync())
            using (var second = await SignedInAsync())
            {
                var uploaded = AddOfficeWithCameras(first);

                // After the upload, the first program's current site is marked as an internet
                // site.
                await first.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);
                var downloaded = await DownloadOfficeAsync(second);

                Assert.True(first.Resolve<ISiteService>().CurrentSite.IsInternetSite);
                Assert.Equal(Describe(uploaded), Describe(downloaded));
            }
        }

        [Fact]
        public async Task ASiteChangedOnTheServerReplacesTheLocalCopyEvenWhenThatChangedToo()
        {
            using (var first = await SignedInAsync())
            using (var second = await SignedInAsync())
            {
                var cameras = AddOfficeWithCameras(first);
                await first.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);
                var secondCameras = await DownloadOfficeAsync(second);

                // Trace: both copies start as Entrance and Yard. The first removes Entrance and
                // syncs, so the server holds Yard. The second removes Yard locally and syncs, yet
                // ends with Yard only, because the server's copy wins.
                first.Resolve<ICameraListSettingService>().RemoveRange(new[] { cameras[0].Id });
                await first.Resolve<IInternetSiteSyncService>().SynchronizeCurrentSiteAsync(true, CancellationToken.None);
                second.Resolve<ICameraListSettingService>().RemoveRange(new[] { secondCameras[1].Id });
                await second.Resolve<IInternetSiteSyncService>().SynchronizeCurrentSiteAsync(true, CancellationToken.None);

                Assert.Equal(Describe(cameras.Skip(1)), Describe(second.Resolve<ICameraListSettingService>().Cameras));
            }
        }

        [Fact]
        public async Task ASiteRemovedFromTheServiceIsNoLongerListed()
        {
            using (var program = await SignedInAsync())
            {
                AddOfficeWithCameras(program);
                await program.Resolve<IInternetSiteSyncService>().SynchronizeAsync(false, CancellationToken.None);
                // Works directly against the internet-site service with the stored token
                // credentials, rather than through the sync service.
                var service = program.Resolve<IInternetSiteService>();
                var credentials = program.Resolve<ITokenCredentialsService>().GetCredentials();
                var office = program.Resolve<ISiteService>().CurrentSite;
                Assert.Contains("Office", (await service.ListSitesAsync(credentials, CancellationToken.None)).Select(site => site.Name));

                // The site's InternetVersion is set to the version the server reports before the
                // removal request is sent.
                office.InternetVersion = (await service.GetSiteAsync(office, credentials, CancellationToken.None)).Version;
                await service.RemoveSiteAsync(office, credentials, CancellationToken.None);

                Assert.DoesNotContain("Office", (await service.ListSitesAsync(credentials, CancellationToken.None)).Select(site => site.Name));
            }
        }

        /// <summary>
        /// Returns a signed-in program that the caller must dispose, as the using statements in the
        /// tests do.
        /// </summary>
        private async Task<WebServicesProgram> SignedInAsync()
        {
            var program = new WebServicesProgram(WebServicesProgram.HostOf(webServices));
            await program.SignInAsync(WebServices.Email, WebServices.Password);
            return program;
        }

        private static IList<StoredCamera> AddOfficeWithCameras(WebServicesProgram program)
        {
            // AddNewCurrentSite makes Office current, so the cameras added next belong to it.
            program.Resolve<ISiteService>().AddNewCurrentSite("Office");
            // Two cameras with video source indexes 0 and 1 and ports 80 and 8080. The list
            // returned is the one the tests compare and remove from.
            return program.Resolve<ICameraListSettingService>().AddRange(new List<StoredCamera>
            {
                new StoredCamera(new Camera(new CameraId(Guid.NewGuid()), "Entrance", "192.168.0.90", 80, "ACCC8E000001", new NetworkCredential(), 0)),
                new StoredCamera(new Camera(new CameraId(Guid.NewGuid()), "Yard", "192.168.0.91", 8080, "ACCC8E000002", new NetworkCredential(), 1))
            });
        }

        private static async Task<IList<StoredCamera>> DownloadOfficeAsync(WebServicesProgram program)
        {
            var sync = program.Resolve<IInternetSiteSyncService>();
            var sites = program.Resolve<ISiteService>();
            // SynchronizeAsync lists the account's sites, which puts Office into Sites. Single
            // then throws if Office is missing or appears twice.
            await sync.SynchronizeAsync(false, CancellationToken.None);
            sites.CurrentSite = sites.Sites.Single(site => site.Name == "Office");
            // Only after Office is current does this fetch its cameras into the second program's
            // camera list.
            await sync.SynchronizeCurrentSiteAsync(false, CancellationToken.None);
            return program.Resolve<ICameraListSettingService>().Cameras;
        }

        private static IEnumerable<string> Describe(IEnumerable<StoredCamera> cameras)
        {
            return cameras.Select(c => string.Join(" ", c.SerialNumber, c.VideoSourceIndex, c.Name, c.Address, c.Port)).ToList();
        }
    }
}
