/*
 * Checks IPasswordService and ICamerasPerSiteLimitService as the module builds them, with settings
 * kept in a temporary folder for each test. BuildContainer registers TestPath for both data-path
 * interfaces. It then sets ICurrentSite to a site with the same siteId every time, so containers
 * built one after another in a test share that site's stored password. Dispose deletes the folder.
 */
using System;
using System.IO;
using Autofac;
using CameraCompanion.Sites;
using CameraCompanion.Sites.Access.Password;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Sites
{
    /// <summary>
    /// The current site's password and camera limit, built as the program builds them, with the settings in a folder of
    /// the test.
    /// </summary>
    public sealed class SitePasswordTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-password-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Fixed for the test instance, so every container built in one test refers to the same
        /// site.
        /// </summary>
        private readonly Guid siteId = Guid.NewGuid();

        public void Dispose()
        {
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SavedPasswordIsKnownToANewContainerAndIsNotWrittenInPlainText()
        {
            using (var container = BuildContainer())
            {
                // The true argument asks for the password to be saved, not only held in memory.
                container.Resolve<IPasswordService>().SetPassword("site-secret", true);
            }

            // Every file under the folder is read as text and the contents are joined, so the test
            // fails if the password appears verbatim in any stored file.
            Assert.DoesNotContain("site-secret", string.Concat(Array.ConvertAll(Directory.GetFiles(folder, "*", SearchOption.AllDirectories), File.ReadAllText)));
            using (var container = BuildContainer())
            {
                var password = container.Resolve<IPasswordService>();
                // The new container has only the files to go on, so these checks prove that the
                // saved password was read back.
                Assert.True(password.SavePassword);
                Assert.Equal("site-secret", password.Password);

                // ResetSavedPassword clears the stored copy, and the third container then finds no
                // password.
                password.ResetSavedPassword();
            }

            using (var container = BuildContainer())
            {
                Assert.Null(container.Resolve<IPasswordService>().Password);
            }
        }

        [Fact]
        public void UnsavedPasswordIsKeptOnlyUntilItIsResetInMemory()
        {
            using (var container = BuildContainer())
            {
                var password = container.Resolve<IPasswordService>();
                // With false the password is kept in memory only.
                password.SetPassword("site-secret", false);
                Assert.Equal("site-secret", password.Password);

                password.ResetInMemoryPassword();

                Assert.Null(password.Password);
            }
        }

        [Fact]
        public void CameraLimitIsReachedAtTheLimitAndExceededPastIt()
        {
            using (var container = BuildContainer())
            {
                var limit = container.Resolve<ICamerasPerSiteLimitService>();

                // With a default of N, N-1 has not reached the limit, N has reached it but not
                // exceeded it, and N+1 has exceeded it.
                Assert.False(limit.CameraLimitReached(limit.DefaultCameraLimit - 1));
                Assert.True(limit.CameraLimitReached(limit.DefaultCameraLimit));
                Assert.False(limit.CameraLimitExceeded(limit.DefaultCameraLimit));
                Assert.True(limit.CameraLimitExceeded(limit.DefaultCameraLimit + 1));
            }
        }

        private IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            builder.RegisterInstance(new TestPath(folder)).As<IApplicationDataPath>().As<ICurrentUserApplicationDataPath>();
            var container = builder.Build();
            // The current site is set after the build, so the password services have a site to
            // work on.
            container.Resolve<ICurrentSite>().Value = new Site("site", siteId, null, null);
            return container;
        }

        private class TestPath : ProductSetting<string>, IApplicationDataPath, ICurrentUserApplicationDataPath
        {
            public TestPath(string value) : base(value)
            {
            }
        }
    }
}
