/*
 * Tests the automatic update check that runs at program start. Each test builds an UpdatesProgram
 * with a zero start delay and a 24-hour interval, then writes the update file and the check
 * settings before calling StartAsync. The assertions count the requests the update server received
 * and read the events the product updates service raised.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CameraCompanion.ApplicationStartup.Services;
using CameraCompanion.ApplicationStartup.Services.Private;
using CameraCompanion.ApplicationWindow.Menu.ProductUpdates;
using Xunit;

namespace CameraCompanion.Tests.ProductUpdates
{
    public class AutomaticCheckForUpdateTests
    {
        [Fact]
        public async Task TheFirstCheckIsMadeAtStartAndANewerVersionIsAnnouncedAsFoundByTheProgram()
        {
            using (var program = StartedSoon())
            {
                var current = program.CurrentVersion;
                // Raising the build number by one makes this version newer than the running one.
                program.WriteUpdateInfo(Tuple.Create(new Version(current.Major, current.Minor, current.Build + 1, 0), program.CurrentLanguage));
                // The last check is stamped as just now, yet the start still checks, because the
                // initial check has not been made yet.
                program.Resolve<IUpdateCheckPerformedSetting>().Value = DateTime.UtcNow;
                var announced = new List<NewUpdateEventArgs>();
                program.Resolve<IProductUpdatesService>().NewUpdateAvailable += (sender, e) => announced.Add(e);

                await program.Resolve<IAutomaticCheckForUpdateService>().StartAsync();

                Assert.EndsWith("&initial", Assert.Single(program.Server.Requests));
                // A check made by the automatic service is reported as not started by the user.
                Assert.False(Assert.Single(announced).IsUpdateInitiatedByUser);
            }
        }

        /// <summary>
        /// The hours fall on either side of the 24-hour interval set in StartedSoon: 23 hours skips
        /// the check and 25 hours makes one.
        /// </summary>
        [Theory]
        [InlineData(23, false)]
        [InlineData(25, true)]
        public async Task AtStartALaterCheckIsMadeOnlyWhenTheLastIsOlderThanTheInterval(int hoursSinceLastCheck, bool checkedAtStart)
        {
            using (var program = StartedSoon())
            {
                program.WriteUpdateInfo(Tuple.Create(program.CurrentVersion, program.CurrentLanguage));
                // Marks the initial check as done, so the interval rule decides.
                program.Resolve<IIsInitialUpdateCheckSettings>().Value = false;
                program.Resolve<IUpdateCheckPerformedSetting>().Value = DateTime.UtcNow.AddHours(-hoursSinceLastCheck);

                await program.Resolve<IAutomaticCheckForUpdateService>().StartAsync();

                Assert.Equal(checkedAtStart ? 1 : 0, program.Server.Requests.Count);
            }
        }

        /// <summary>
        /// A zero delay lets StartAsync check without waiting. The caller owns the returned program
        /// and must dispose it.
        /// </summary>
        private static UpdatesProgram StartedSoon()
        {
            var program = new UpdatesProgram();
            program.WriteSetting(program.Resolve<IAutomaticCheckForUpdateSettings>(),
                new AutomaticCheckForUpdateSettings { DelayAfterStartSeconds = 0, CheckIntervalHours = 24 });
            return program;
        }
    }
}
