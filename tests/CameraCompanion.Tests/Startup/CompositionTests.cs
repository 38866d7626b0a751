/*
 * Checks that a container built only from CameraCompanionModule, with no test path registered,
 * resolves the services needed at start and keeps a setting from one container to the next. The
 * constructor points XDG_DATA_HOME at a temporary folder for each test so the user settings land
 * there. Dispose restores the previous value and deletes the folder.
 */
using System;
using System.IO;
using Autofac;
using CameraCompanion.LiveView.Audio.Private;
using Common.Localization;
using Common.Settings;
using Xunit;

namespace CameraCompanion.Tests.Startup
{
    public sealed class CompositionTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "cc-start-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor changes the variable, so Dispose can put it back. If it was
        /// unset this is null, and setting null removes the variable again.
        /// </summary>
        private readonly string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public CompositionTests()
        {
            // The user settings live in the local application data folder, which XDG_DATA_HOME names on this machine.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ContainerBuiltAsProgramDoesResolvesTheStartServices()
        {
            using (var container = BuildContainer())
            {
                Assert.NotNull(container.Resolve<ILocalizationInitializer>());
                // Each service is resolved twice and compared by identity, which shows that these
                // are single shared instances.
                Assert.Same(container.Resolve<ISettingsService>(), container.Resolve<ISettingsService>());
                Assert.Same(container.Resolve<ILiveViewVolumeSetting>(), container.Resolve<ILiveViewVolumeSetting>());
            }
        }

        [Fact]
        public void SettingWrittenThroughTheContainerSurvivesANewContainer()
        {
            using (var container = BuildContainer())
            {
                // The value is written in the first container and read by a second, so it must
                // have been stored under the temporary folder.
                container.Resolve<ILiveViewVolumeSetting>().Value = 42;
            }

            using (var container = BuildContainer())
            {
                Assert.Equal(42, container.Resolve<ILiveViewVolumeSetting>().Value);
            }
        }

        private static IContainer BuildContainer()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            return builder.Build();
        }
    }
}
