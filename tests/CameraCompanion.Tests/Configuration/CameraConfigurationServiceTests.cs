using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Private.Cameras.Private;
using CameraCompanion.Devices.Storage;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix.ActionRules;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The configuration service under the configuration pages (whose view models take the view service and so cannot load
    /// here): each camera's configuration read from the stand-in camera, changes made on it, and the observers told.
    /// </summary>
    public class CameraConfigurationServiceTests
    {
        [Fact]
        public async Task AudioTurnedOnIsOnTheCameraAndReportedToTheObserver()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                // Refreshing first gives the service a configuration to hand the observer on
                // registration, so Last is set before any change.
                await service.RefreshConfigurationAsync(camera);
                service.RegisterConfigurationObserver(camera, observer);
                Assert.Equal(CameraAudioStatus.Disabled, observer.Last.CameraAudioStatus);

                // Turning audio on sets three audio parameters on the device and tells the
                // observer the new status for the same Camera instance.
                await service.SetCameraAudioAsync(true, camera);

                Assert.Equal("yes", device.GetParameter("Audio.A0.Enabled"));
                Assert.Equal("yes", device.GetParameter("AudioSource.A0.AudioSupport"));
                Assert.Equal("aac", device.GetParameter("AudioSource.A0.AudioEncoding"));
                Assert.Equal(CameraAudioStatus.Enabled, observer.Last.CameraAudioStatus);
                Assert.Same(camera, observer.Last.Camera);
            }
        }

        [Fact]
        public async Task TheCardsAudioSwitchTurnsAudioOnTheCameraOnAndSelectsTheCard()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var selected = 0;

                // Made as the camera settings page's card makes it (the card takes the view service and cannot load here).
                var audio = program.Resolve<Func<Camera, Action, IAudioSettingsViewModel>>()(camera, () => selected++);
                // The setter starts the change without a task to await, so the device is polled
                // below.
                audio.IsAudioEnabled = true;

                // Polls at most 200 times at 50 ms, about ten seconds, for the parameter to reach
                // the device.
                for (var i = 0; i < 200 && device.GetParameter("Audio.A0.Enabled") != "yes"; i++)
                {
                    await Task.Delay(50);
                }

                Assert.Equal("yes", device.GetParameter("Audio.A0.Enabled"));
                // Switching audio selects the card exactly once.
                Assert.Equal(1, selected);
            }
        }

        [Fact]
        public async Task ACameraWithoutRecordingRulesHasAConfigurationErrorThatRepairMends()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                await service.RefreshConfigurationAsync(camera);
                service.RegisterConfigurationObserver(camera, observer);
                // A freshly started simulated camera has no recording rules, so its configuration
                // is reported as an error.
                Assert.Equal(ConfigurationStatus.ConfigurationError, observer.Last.Status);

                // Repair adds the action rules, after which the continuous and motion
                // configurations are both present and the status is Ok.
                await service.RepairConfigurationErrorAsync(camera);

                Assert.Equal(ConfigurationStatus.Ok, observer.Last.Status);
                Assert.NotNull(observer.Last.ContinuousRecordConfiguration);
                Assert.NotNull(observer.Last.MotionRecordConfiguration);
                Assert.NotEmpty(device.ActionRules);
            }
        }

        [Fact]
        public async Task RepairBringsBackARemovedMotionRuleAndStreamProfileAndPointsARuleAtTheProgramsStreamProfile()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = program.AddToSite(network.Cameras[1]);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                // Repair runs first so the program's rules and profiles exist; the steps below
                // then break them in three ways.
                await service.RepairConfigurationErrorAsync(camera);
                var vapixCamera = camera.ToVapixCamera(false, false);
                var names = program.Resolve<IRecordActionRuleNameBuilder>();
                var rules = await program.Resolve<IActionRuleService>().ListAllRecordingActionRulesOnDeviceAsync(vapixCamera, CancellationToken.None);
                // The motion rule is removed from the device.
                await program.Resolve<IActionRuleClient>().RemoveActionRuleAsync(vapixCamera, rules.Single(rule => rule.Name == names.GetMotionActionRuleName(vapixCamera)), CancellationToken.None);
                var continuous = rules.Single(rule => rule.Name == names.GetContinuousActionRuleName(vapixCamera));
                // The continuous rule is pointed at a Quality profile instead of the program's
                // own.
                await program.Resolve<IActionRuleService>().UpdateActionRulesAsync(vapixCamera,
                    new[] { program.Resolve<IActionRuleService>().TryUpdateActionRuleWithStreamProfile(vapixCamera, continuous, "Quality") }, CancellationToken.None);
                var profiles = program.Resolve<IStreamProfileService>();
                // The program's ACC_Low profile is removed.
                await profiles.RemoveStreamProfilesAsync(vapixCamera, await profiles.GetStreamProfilesAsync(vapixCamera, new[] { "ACC_Low" }, CancellationToken.None));
                await service.RefreshConfigurationAsync(camera);
                // The refresh finds the damage and reports an error.
                Assert.Equal(ConfigurationStatus.ConfigurationError, observer.Last.Status);

                await service.RepairConfigurationErrorAsync(camera);

                Assert.Equal(ConfigurationStatus.Ok, observer.Last.Status);
                Assert.NotNull(observer.Last.MotionRecordConfiguration);
                // After repair the continuous rule uses ACC_Low again, and the motion rule is
                // back.
                Assert.Equal("ACC_Low", observer.Last.ContinuousRecordConfiguration.StreamProfile.Name);
            }
        }

        [Fact]
        public async Task RepairOfACameraThatCannotBeReachedCompletesAndTellsNoContact()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = program.AddToSite(network.Cameras[1]);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                // Disposing the network before repair leaves the camera unreachable, and repair
                // still completes without throwing.
                network.Dispose();

                await service.RepairConfigurationErrorAsync(camera);

                Assert.Equal(ConfigurationStatus.NoContact, observer.Last.Status);
            }
        }

        [Fact]
        public async Task TheVideoOverlaySetIsOnTheCameraAndReadBack()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                Assert.False((await service.GetOverlaySettingsAsync(camera)).ShowOverlayText);

                await service.SetVideoStreamOverlay(camera, new OverlaySettings("Lobby", true, "YYYY-MM-DD", "24", true));

                // The overlay text and its switch are written as image text parameters, and each
                // setting reads back unchanged.
                Assert.Equal("Lobby", device.GetParameter("Image.I0.Text.String"));
                Assert.Equal("yes", device.GetParameter("Image.I0.Text.TextEnabled"));
                var read = await service.GetOverlaySettingsAsync(camera);
                Assert.Equal("Lobby", read.OverlayText);
                Assert.True(read.ShowDateTime);
                Assert.Equal("YYYY-MM-DD", read.DateFormat);
                Assert.Equal("24", read.TimeFormat);
            }
        }

        [Fact]
        public void TheOverlayDialogTakesOnlyTextWithLatin1Characters()
        {
            // Made as the overlay dialog's view model makes it (that view model takes the help service, which holds a WPF window).
            var rule = new OverlayValidationRule();

            // Text of only a space is refused with the general message.
            Assert.False(rule.Validate(" "));
            Assert.Equal(Resources.OverlayValidationRule_ErrorMessage, rule.ErrorMessage);
            // U+2192, an arrow, lies outside Latin-1 and is refused with the
            // unsupported-characters message; ErrorMessage follows the last failed check.
            Assert.False(rule.Validate("Lobby \u2192 door"));
            Assert.Equal(Resources.OverlayValidationRule_UnsupportedCharacters, rule.ErrorMessage);
            // é is U+00E9, inside Latin-1, so the accented text passes.
            Assert.True(rule.Validate("Caf\u00e9 entr\u00e9e"));
        }

        [Fact]
        public async Task RotatingTurnsThePictureToTheNextRotationTheCameraOffers()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);

                await service.RotateAsync(camera, RotateDirection.Clockwise);

                Assert.Equal("180", device.GetParameter("Image.I0.Appearance.Rotation"));
                Assert.True(observer.Last.IsRotationSupported);
            }
        }

        [Fact]
        public async Task ACameraThatCannotBeReachedIsReportedWithNoContact()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = program.AddToSite(network.Cameras[1]);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                await service.RefreshConfigurationAsync(camera);
                // After the first refresh and this registration the observer has been told once.
                service.RegisterConfigurationObserver(camera, observer);
                network.Dispose();

                // With the network gone, this refresh tells NoContact as the second configuration.
                await service.RefreshConfigurationAsync(camera);

                Assert.Equal(ConfigurationStatus.NoContact, observer.Last.Status);
                service.UnregisterConfigurationObserver(camera, observer);
                await service.RefreshConfigurationAsync(camera);
                // After unregistering, the third refresh tells nothing, so the count stays at 2:
                // one on registration and one from the failed refresh.
                Assert.Equal(2, observer.Told.Count);
            }
        }

        [Fact]
        public async Task TheSDCardChosenForACameraIsMadeReadyAndRecordedTo()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                await service.RepairConfigurationErrorAsync(camera);
                // After repair the SD card is listed but not ready, so storage shows an SD card
                // error.
                Assert.Equal(StorageStatus.SDCardError, observer.Last.StorageStatus);
                var sdCard = observer.Last.StorageConfigurations.Single(storage => storage.IsSDCard);

                // Maps each chosen storage to the cameras that should record to it, here one card
                // for one camera.
                await service.SetSDCardStorageConfigurationsAsync(new Dictionary<StorageConfiguration, IReadOnlyCollection<CameraId>>
                {
                    { sdCard, new[] { camera.Id } }
                });

                var disk = device.Disks.Single(d => d.Id == "SD_DISK");
                // The card ends up formatted ext4 and mounted on the device, and the continuous
                // rule now records to SD_DISK.
                Assert.Equal("ext4", disk.FileSystem);
                Assert.Equal("mounted", disk.Status);
                Assert.Equal(StorageStatus.SDCard, observer.Last.StorageStatus);
                Assert.Equal("SD_DISK", observer.Last.SelectedStorageConfiguration.DiskId);
                Assert.Equal("SD_DISK", observer.Last.ContinuousRecordConfiguration.StorageId);
            }
        }

        [Fact]
        public async Task ContinuousRecordingTurnedOnEnablesItsRuleOnTheCameraAndDeactivatingTurnsItOff()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                await service.RepairConfigurationErrorAsync(camera);
                var continuous = observer.Last.ContinuousRecordConfiguration;
                // Repair leaves continuous recording off.
                Assert.False(continuous.IsEnabled);

                // The copy with IsEnabled true is written to the camera, enabling its
                // ACC_Continuous rule.
                await service.SetCameraRecordConfigurationAsync(Enabled(continuous, true), camera);

                Assert.True(observer.Last.ContinuousRecordConfiguration.IsEnabled);
                Assert.Equal("true", ContinuousRule(device));
                // Motion is turned on too, so deactivation has two rules to turn off.
                await service.SetCameraRecordConfigurationAsync(Enabled(observer.Last.MotionRecordConfiguration, true), camera);

                await service.DeactivateRecordConfigurationsAsync(camera);

                Assert.False(observer.Last.ContinuousRecordConfiguration.IsEnabled);
                Assert.Equal("false", ContinuousRule(device));
                // The motion rule turned off keeps its buffers: five seconds before the motion and thirty after.
                var motion = observer.Last.MotionRecordConfiguration;
                Assert.Equal(new[] { 5000, 30000 }, new[] { motion.PreBuffer, motion.PostBuffer });
                Assert.False(motion.IsEnabled);
            }
        }

        [Fact]
        public async Task EnhancedMotionTurnedOnRunsVmd3OnTheCameraWithOneMotionWindowAndTurnedOffStopsIt()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);

                // The first call adds a window named ACC_Window of include type on the device.
                var window = await service.GetOrAddMotionDetectionWindowAsync(camera);
                Assert.Equal("ACC_Window", device.GetParameter(window.Group + ".Name"));
                Assert.Equal("include", device.GetParameter(window.Group + ".WindowType"));
                // A second call returns the same group, and no Motion.M1 window appears, so
                // nothing is added twice.
                Assert.Equal(window.Group, (await service.GetOrAddMotionDetectionWindowAsync(camera)).Group);
                Assert.Null(device.GetParameter("Motion.M1.Name"));

                await service.InstallAndStartEnhancedVideoMotionAsync(camera, window);

                // Installing starts the VMD3 application on the device, and the observer learns it
                // is supported.
                Assert.True(device.Applications.Single(application => application.Name == "VMD3").IsRunning);
                Assert.True(observer.Last.HasVmd3Support);

                // Stopping must tell the observer exactly once more.
                var told = observer.Told.Count;
                await service.StopEnhancedVideoMotionAsync(camera);

                Assert.False(device.Applications.Single(application => application.Name == "VMD3").IsRunning);
                Assert.Equal(told + 1, observer.Told.Count);
            }
        }

        private static string ContinuousRule(StandInDevice device)
        {
            // Single throws unless exactly one rule is named ACC_Continuous; its Enabled attribute
            // is returned as the raw string true or false.
            return (string)device.ActionRules.Single(rule => (string)rule.Attribute("Name") == "ACC_Continuous").Attribute("Enabled");
        }

        [Fact]
        public async Task AStreamProfileChangedIsOnTheCameraAndTheActiveRecordingRulesAreRestarted()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var device = network.Cameras[1];
                var camera = program.AddToSite(device);
                var service = program.Resolve<ICameraConfigurationService>();
                var observer = new Observer();
                service.RegisterConfigurationObserver(camera, observer);
                // Repair and enabling continuous recording give an active rule for the profile
                // change to restart.
                await service.RepairConfigurationErrorAsync(camera);
                await service.SetCameraRecordConfigurationAsync(Enabled(observer.Last.ContinuousRecordConfiguration, true), camera);
                var high = observer.Last.StreamProfiles.Single(profile => profile.Name == "ACC_High");

                await service.SetStreamProfilesAndRestartRecordingsAsync(new UpdateStreamProfileParameters
                {
                    Camera = camera,
                    VapixCamera = camera.ToVapixCamera(false, false),
                    StreamProfiles = new[] { high.WithQuality(new Resolution(1280, 720), 15) }
                });

                Assert.Equal(ConfigurationStatus.Ok, observer.Last.Status);
                // Profiles sit in groups StreamProfile.S0 to S29; First finds the one named
                // ACC_High and throws if none is.
                var group = Enumerable.Range(0, 30).Select(i => "StreamProfile.S" + i).First(g => device.GetParameter(g + ".Name") == "ACC_High");
                Assert.Contains("resolution=1280x720", device.GetParameter(group + ".Parameters"));
                Assert.Contains("fps=15", device.GetParameter(group + ".Parameters"));
                // The restarted continuous rule is still enabled on the device and in the reported
                // configuration.
                Assert.Equal("true", ContinuousRule(device));
                Assert.True(observer.Last.ContinuousRecordConfiguration.IsEnabled);
            }
        }

        /// <summary>
        /// Builds a copy of all eleven fields with only IsEnabled replaced.
        /// </summary>
        private static CameraRecordConfiguration Enabled(CameraRecordConfiguration c, bool isEnabled)
        {
            return new CameraRecordConfiguration(c.RecordingType, c.StreamProfile, c.StorageId, isEnabled, c.Schedules, c.MotionDetectionWindow,
                c.ActiveScheduleIds, c.PreBuffer, c.PostBuffer, c.ConditionDescriptions, c.EnabledActionRuleNames);
        }

        private class Observer : ICameraConfigurationObserver
        {
            /// <summary>
            /// Every configuration told, in the order it arrived.
            /// </summary>
            public List<CameraConfiguration> Told { get; } = new List<CameraConfiguration>();

            /// <summary>
            /// Told.Last throws when nothing has been told yet, so tests read Last only after a
            /// notification.
            /// </summary>
            public CameraConfiguration Last => Told.Last();

            public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
            {
                Told.Add(cameraConfiguration);
            }
        }
    }
}
