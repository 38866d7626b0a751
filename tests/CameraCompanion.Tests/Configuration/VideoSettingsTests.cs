using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.SplitVideo;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings.Profiles;
using CameraCompanion.Recordings.Profiles.Settings;
using CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate;
using CameraCompanion.Recordings.Profiles.Settings.Private.SplitVideo;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.MediaStreaming;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The video settings of a camera's card. Its view models (the card's part, the dialog and the split preview's videos)
    /// take the view service or WPF types and cannot load here: the dialog's service, the profile settings, multistreaming,
    /// bitrate and storage estimate parts are driven as the dialog drives them, and the preview's stream as its video opens it.
    /// </summary>
    public sealed class VideoSettingsTests : IDisposable
    {
        /// <summary>
        /// The limit on reading the preview stream and on waiting for data rates to be sampled.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;

        public VideoSettingsTests()
        {
            program = new StandInProgram(network);
            device = network.Cameras[1];
            camera = program.AddToSite(device);
        }

        /// <summary>
        /// The program is disposed before the network it was built on.
        /// </summary>
        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheDialogShowsMultistreamingOnAndTheSavedSettingsTurnItOffOnTheCamera()
        {
            var configuration = await ReadConfigurationAsync();
            var service = program.Resolve<IVideoSettingsDialogService>();
            var vapixCamera = camera.ToVapixCamera(false, false);

            // The last argument is true here; the multistreaming test sets it to false for a
            // camera without storage.
            var before = await service.GetVideoSettingsDialogParametersAsync(camera, vapixCamera, High(configuration), Low(configuration), configuration.Resolutions, true);
            Assert.True(before.IsMultistreamingSupported);
            Assert.True(before.IsMultistreamingEnabled);
            Assert.Equal("ACC_High", before.HighStreamProfile.Name);
            // Before saving, the camera has action rules for the low profile, which is what lets
            // the later check show that they were removed.
            Assert.Contains(device.ActionRules, rule => ((string)rule.Attribute("Name")).StartsWith("ACC_Low"));

            // What the dialog's service saves when multistreaming is unticked and a new low resolution chosen.
            await program.Resolve<ICameraConfigurationService>().SetStreamProfilesAndRestartRecordingsAsync(new UpdateStreamProfileParameters
            {
                Camera = camera,
                VapixCamera = vapixCamera,
                IsMultistreamingEnabled = false,
                IsSwitchingLowActionRuleOnOrOff = true,
                StreamProfiles = new[] { High(configuration), Low(configuration).WithQuality(new Resolution(480, 270), 5) }
            });

            // Reading the parameters again after the save shows that multistreaming is now off on
            // the camera itself.
            var after = await service.GetVideoSettingsDialogParametersAsync(camera, vapixCamera, High(configuration), Low(configuration), configuration.Resolutions, true);
            Assert.False(after.IsMultistreamingEnabled);
            Assert.DoesNotContain(device.ActionRules, rule => ((string)rule.Attribute("Name")).StartsWith("ACC_Low"));
            // The low profile on the camera now carries the new resolution in its parameters
            // string.
            Assert.Contains("resolution=480x270", ProfileParameters("ACC_Low"));
        }

        [Fact]
        public async Task MultistreamingIsNotOfferedWithoutStorageOrWithoutAResolutionLargeEnough()
        {
            var configuration = await ReadConfigurationAsync();
            var service = program.Resolve<IVideoSettingsDialogService>();
            var vapixCamera = camera.ToVapixCamera(false, false);
            // The resolutions that are not high enough for multistreaming; the NotEmpty check
            // keeps the second call from running on an empty list.
            var small = configuration.Resolutions.Where(resolution => !resolution.IsHighEnoughForMultistream).ToList();
            Assert.NotEmpty(small);

            // The two calls differ from the dialog's usual call in one way each: no storage in the
            // first, and only small resolutions in the second.
            var withoutStorage = await service.GetVideoSettingsDialogParametersAsync(camera, vapixCamera, High(configuration), Low(configuration), configuration.Resolutions, false);
            var smallResolutions = await service.GetVideoSettingsDialogParametersAsync(camera, vapixCamera, High(configuration), Low(configuration), small, true);

            Assert.False(withoutStorage.IsMultistreamingSupported);
            Assert.False(smallResolutions.IsMultistreamingSupported);
        }

        [Fact]
        public async Task TheChosenResolutionAndFrameRateMakeTheNewProfilesAndAreToldToThePreviewAndMultistreaming()
        {
            var configuration = await ReadConfigurationAsync();
            var told = new List<ProfileData>();
            // Collects every ProfileData published while the settings change. Disposing the
            // subscription at the end of the block stops the collection.
            using (program.Resolve<IObservableProfileSettings>().Subscribe(told.Add))
            {
                // Built for the default high resolution and loaded as the view service would load
                // it, so it follows later changes.
                var multistreaming = program.Resolve<Func<MultistreamingControlViewModelParameters, IMultistreamingControlViewModel>>()(
                    new MultistreamingControlViewModelParameters(false, High(configuration).VideoResolution));
                Load(multistreaming);
                var settings = NewProfileSettings(configuration);
                // The default high resolution is 1920x1080, which is high enough for
                // multistreaming.
                Assert.Equal("1920x1080", settings.SelectedHighResolution.Resolution.ToString());
                Assert.True(multistreaming.IsSelectedResolutionHighEnoughForMultistream);

                Choose(settings.HighResolutions, "800x450");
                settings.HighFrameRateViewModel.SelectedFrameRate = 12;
                // IsMaxFrameRate is turned off as well, and the new high profile then carries 12
                // frames per second.
                settings.HighFrameRateViewModel.IsMaxFrameRate = false;

                var high = settings.GetNewHighStreamProfile();
                Assert.Equal("ACC_High", high.Name);
                Assert.Equal("800x450", high.VideoResolution.ToString());
                Assert.Equal(12, high.FrameRate);
                // The last high resolution published is the chosen one, and the very last
                // ProfileData carries the chosen frame rate.
                Assert.Equal("800x450", told.Last(data => data.Resolution.IsHigh).Resolution.ToString());
                Assert.Equal(12, told.Last().FrameRate);
                // 800x450 is too small, so the multistreaming part no longer offers
                // multistreaming.
                Assert.False(multistreaming.IsSelectedResolutionHighEnoughForMultistream);
                Assert.Equal(settings.SelectedLowResolution.Resolution, settings.GetNewLowStreamProfile().VideoResolution);
            }
        }

        [Fact]
        public async Task LowResolutionsFollowTheAspectRatioOfTheHighOne()
        {
            // Sets a resolution list on the device that mixes 16:9 and 4:3 sizes. This has to
            // happen before the configuration is read, so that the camera reports this list.
            device.SetParameter("Properties.Image.Resolution", "1920x1080,1280x720,1280x960,640x360,640x480,320x180,320x240");
            var configuration = await ReadConfigurationAsync();
            var settings = NewProfileSettings(configuration);
            // With the default 16:9 high resolution, every low resolution is 16:9.
            Assert.All(settings.LowResolutions, resolution => Assert.Equal(AspectRatio.SixteenByNine, resolution.Resolution.AspectRatio));

            // Choosing a 4:3 high resolution switches the whole low list to 4:3, with exactly one
            // entry selected.
            Choose(settings.HighResolutions, "1280x960");

            Assert.NotEmpty(settings.LowResolutions);
            Assert.All(settings.LowResolutions, resolution => Assert.Equal(AspectRatio.FourByThree, resolution.Resolution.AspectRatio));
            Assert.Single(settings.LowResolutions, resolution => resolution.IsSelected);
            Assert.Equal(AspectRatio.FourByThree, settings.GetNewLowStreamProfile().VideoResolution.AspectRatio);
        }

        [Fact]
        public async Task ThePreviewStreamsTheChosenResolutionAndFrameRateFromTheCamera()
        {
            var sessions = program.Resolve<IStreamingSessionService>();
            // The session service is started before a connection point is registered with it.
            sessions.Start();

            // The preview's video, once a profile is chosen, asks the camera for that resolution and frame rate.
            var point = new LiveConnectionPoint(new MediaServerInformation(device.Address, device.Port, device.AdminCredentials, 0), Guid.NewGuid(),
                info => { }, rate => { }, new CustomLiveMediaConfiguration(new Resolution(320, 180), 5));
            sessions.RegisterConnectionPoint(point);
            using (var client = new HttpClient())
            using (var response = await client.GetAsync(program.Resolve<IUrlBuilder>().CreateLiveUrl(point.Identifier), HttpCompletionOption.ResponseHeadersRead))
            using (var stream = await response.Content.ReadAsStreamAsync())
            using (var timeout = new CancellationTokenSource(Wait))
            {
                var video = new List<MediaFrame>();
                MediaTypeFrame mediaType = null;
                while (video.Count < 6)
                {
                    // Each read is cancelled once Wait has passed, so a stalled stream fails the
                    // test instead of hanging it.
                    var frame = await MediaFrameFormat.ReadAsync(stream, timeout.Token);
                    Assert.NotNull(frame);
                    // Keeps the first media type frame seen; later ones are ignored.
                    mediaType = mediaType ?? frame as MediaTypeFrame;
                    if (frame.MajorFormat == MajorFormat.Video)
                    {
                        video.Add(frame);
                    }
                }

                Assert.Equal("video h264 320 180", mediaType.MediaTypes.VideoMediaType.ToString());
                // Of the first six video frames, the first and the sixth are sync points and the
                // four in between are not.
                Assert.Equal(new[] { true, false, false, false, false, true }, video.Select(frame => frame.IsSyncPoint));
            }
        }

        [Fact]
        public async Task TheBitrateAndStorageEstimateOfAPreviewShowTheDataRatesReportedForItsVideoOnly()
        {
            var observer = program.Resolve<IDataRateObserver>();
            var preview = VideoId.NewId();
            var bitrate = program.Resolve<Func<VideoId, IBitrateViewModel>>()(preview);
            // A second bitrate part for another video id must stay at zero, which shows that
            // reports are filtered by id.
            var otherBitrate = program.Resolve<Func<VideoId, IBitrateViewModel>>()(VideoId.NewId());
            var estimate = program.Resolve<Func<VideoId, IStorageEstimateViewModel>>()(preview);
            Load(bitrate);
            Load(otherBitrate);
            Load(estimate);

            // The preview's video reports each data rate (bytes per second) of its stream under its id; the parts sample them.
            var deadline = DateTime.UtcNow + Wait;
            // Reports keep arriving until both parts have sampled a non-zero value or Wait has
            // passed, because the parts only sample now and then.
            while ((bitrate.Bitrate == 0 || estimate.EstimatedStoragePerDayInKilobytes == 0) && DateTime.UtcNow < deadline)
            {
                observer.OnNext(new VideoDataRate(preview, 1024));
                await Task.Delay(50);
            }

            // 1024 bytes per second times 8 bits gives 8192. A day of 86400 seconds at 1024 bytes
            // per second is 86400 times 1024 bytes, which is 86400 kilobytes.
            Assert.Equal(8192, bitrate.Bitrate);
            Assert.Equal(86400, estimate.EstimatedStoragePerDayInKilobytes);
            Assert.Equal(0, otherBitrate.Bitrate);

            observer.OnNext(new VideoDataRate(preview, 1024));
            observer.OnNext(new VideoDataRate(preview, 0));
            // A report of zero drops both parts to zero at once, with no wait for a sample.
            Assert.Equal(0, bitrate.Bitrate);
            Assert.Equal(0, estimate.EstimatedStoragePerDayInKilobytes);

            // The rate reported just before the stop does not come back at the next sample.
            await Task.Delay(TimeSpan.FromSeconds(2.5));
            Assert.Equal(0, bitrate.Bitrate);
            Assert.Equal(0, estimate.EstimatedStoragePerDayInKilobytes);
        }

        // What the dialog's resolution list does when one is chosen: the one chosen before is no longer selected.
        private static void Choose(IEnumerable<IResolutionViewModel> resolutions, string resolution)
        {
            // The old item is deselected first, so only one item is selected at any time. Single
            // throws if no item, or several, is selected, or if the asked resolution is missing.
            resolutions.Single(item => item.IsSelected).IsSelected = false;
            resolutions.Single(item => item.Resolution.ToString() == resolution).IsSelected = true;
        }

        // What the view service does when a view model's view is loaded.
        private static void Load(object viewModel)
        {
            ((Telvonex.UI.Mvvm.ViewModelBase)viewModel).OnLoaded();
        }

        private IProfileSettingsControlViewModel NewProfileSettings(CameraConfiguration configuration)
        {
            // Each call gets new video ids for the high and low previews, along with the current
            // low and high profiles and the camera's resolutions.
            return program.Resolve<Func<ProfileSettingsControlViewModelParameters, IProfileSettingsControlViewModel>>()(
                new ProfileSettingsControlViewModelParameters(Low(configuration), High(configuration), configuration.Resolutions, VideoId.NewId(), VideoId.NewId(), false));
        }

        private async Task<CameraConfiguration> ReadConfigurationAsync()
        {
            var service = program.Resolve<ICameraConfigurationService>();
            var observer = new Observer();
            service.RegisterConfigurationObserver(camera, observer);
            await service.RepairConfigurationErrorAsync(camera);
            // Fails here rather than later if the repair did not leave the camera in the Ok state.
            Assert.Equal(ConfigurationStatus.Ok, observer.Last.Status);
            return observer.Last;
        }

        private static StreamProfile High(CameraConfiguration configuration)
        {
            // Single throws if the camera has no ACC_High profile, or more than one.
            return configuration.StreamProfiles.Single(profile => profile.Name == "ACC_High");
        }

        private static StreamProfile Low(CameraConfiguration configuration)
        {
            return configuration.StreamProfiles.Single(profile => profile.Name == "ACC_Low");
        }

        private string ProfileParameters(string name)
        {
            // Scans the groups S0 to S29 for the one whose Name matches; First throws if none
            // does.
            var group = Enumerable.Range(0, 30).Select(i => "StreamProfile.S" + i).First(g => device.GetParameter(g + ".Name") == name);
            return device.GetParameter(group + ".Parameters");
        }

        /// <summary>
        /// Keeps only the latest configuration, and is null until the first update.
        /// </summary>
        private class Observer : ICameraConfigurationObserver
        {
            public CameraConfiguration Last { get; private set; }

            public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
            {
                Last = cameraConfiguration;
            }
        }
    }
}
