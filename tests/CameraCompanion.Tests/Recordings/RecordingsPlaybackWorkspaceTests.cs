using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Thumbnails;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Recordings.ToolBar;
using DeviceStandIn;
using Telvonex.UI.Mvvm;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// A day's recordings of a stand-in camera of the site shown by the recordings workspace's view models: the camera
    /// chosen in the recordings' camera list is played in the main video from its first recording, its thumbnail plays
    /// the low quality clip, the tool bar's play, pause and speed reach the video, and choosing low quality plays the main
    /// video from the low quality clip. The second camera of devices.json holds on its SD card a morning of continuous
    /// recording (08:00-09:00 on 2026-12-01, high and low quality).
    /// </summary>
    public sealed class RecordingsPlaybackWorkspaceTests : IDisposable
    {
        /// <summary>
        /// Upper bound for each WaitForAsync loop; once it is passed, the test fails with the
        /// assertion's message instead of hanging.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Midnight UTC of the recorded day. Searches span Day to Day+1, and the first recording
        /// begins at Day.AddHours(8), which is where both videos are expected to start.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly RecordingsProgram program;

        public RecordingsPlaybackWorkspaceTests()
        {
            // Mounts the SD disk with a file system, so the recording search has a disk to find
            // the morning's recordings on.
            network.Cameras[1].SetDisk("SD_DISK", "mounted", "fat32");
            // The site holds only this camera, so ICameraService.Cameras.Single() in each test
            // returns it.
            program = new RecordingsProgram(network, network.Cameras[1]);
            // Started before any playback is requested, so the video view models in every test
            // have a running session service.
            program.Resolve<IStreamingSessionService>().Start();
        }

        public void Dispose()
        {
            // Disposed in reverse order of creation: the program built on the network goes before
            // the network.
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task TheCameraChosenIsPlayedFromItsFirstRecordingOfTheDayAndItsThumbnailPlaysTheLowQualityClip()
        {
            var camera = program.Resolve<ICameraService>().Cameras.Single();
            var main = program.Resolve<IMainPlaybackControlViewModel>();
            ((ViewModelBase)main).OnLoaded();
            var selection = program.Resolve<ICameraSelectionControlViewModel>();
            // Turned on before the camera is added, so the thumbnail made for it plays the low
            // quality clip this test checks.
            selection.ShowVideoInThumbnails = true;
            selection.AddCameras(new[] { camera });
            var thumbnail = selection.Cameras.Single();
            ((ViewModelBase)thumbnail).OnLoaded();

            // Not awaited: results reach the view models asynchronously, which is why the poll
            // follows.
            program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), CancellationToken.None);

            // Both the main video and the thumbnail need a video control before their positions
            // are read.
            await WaitForAsync(() => main.PlaybackVideoControlViewModel != null && thumbnail.PlaybackVideoControlViewModel != null);
            Assert.Equal(camera, main.Camera);
            // The first recording of the day begins at 08:00, so playback starts there and not at
            // midnight.
            Assert.Equal(Day.AddHours(8), main.AbsolutePosition);
            Assert.Equal(Day.AddHours(8), thumbnail.AbsolutePosition);
            Assert.True(main.CanTakeSnapshot());
            // The thumbnail found a clip, so its status is anything but the no-recording status.
            Assert.IsNotType<NoRecordingAvailableStatus>(thumbnail.StatusControlViewModel.Status);
        }

        [Fact]
        public async Task TheToolBarPlaysPausesAndSpeedsUpTheMainVideo()
        {
            var camera = program.Resolve<ICameraService>().Cameras.Single();
            var main = program.Resolve<IMainPlaybackControlViewModel>();
            ((ViewModelBase)main).OnLoaded();
            var toolBar = program.Resolve<IPlaybackToolBarViewModel>();
            // Selects through the playback service directly; no camera list or thumbnail takes
            // part in this test.
            program.Resolve<IPlaybackService>().SetSelectedCamera(camera);
            program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), CancellationToken.None);
            await WaitForAsync(() => main.PlaybackVideoControlViewModel != null);
            var video = main.PlaybackVideoControlViewModel;

            // The video may already be playing when found. Pressing only when it is not makes the
            // state before the toggles below the same on every run.
            if (!toolBar.IsPlaying)
            {
                toolBar.PlayPauseCommand.Execute(null);
            }

            Assert.True(toolBar.IsPlaying);
            Assert.Equal(RequestedState.Play, video.RequestedState);

            // The same command toggles, so a second press pauses.
            toolBar.PlayPauseCommand.Execute(null);

            Assert.False(toolBar.IsPlaying);
            Assert.Equal(RequestedState.Pause, video.RequestedState);

            // The tool bar's SpeedRatio counts steps around DefaultSpeedRatio; one step up doubles
            // the speed to 2.0.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio + 1;

            Assert.Equal(2.0, video.SpeedRatio);
            // While paused at 2x, the main status is the speed status, and it shows the speed as
            // text.
            Assert.Equal("2x", ((PlaybackSpeedStatus)main.StatusControlViewModel.Status).PlaybackSpeedText);
        }

        [Fact]
        public async Task LowQualityChosenPlaysTheMainVideoFromTheLowQualityClipAndIsKeptInItsSetting()
        {
            var camera = program.Resolve<ICameraService>().Cameras.Single();
            var main = program.Resolve<IMainPlaybackControlViewModel>();
            ((ViewModelBase)main).OnLoaded();
            var playback = program.Resolve<IPlaybackService>();
            ScheduleTriggeredEventArgs played = null;
            // Keeps the latest trigger that carried a clip and ignores those without one, so
            // played holds the high and low quality clip pair now scheduled.
            playback.ScheduleTriggered += (s, e) => played = e.RecordingClip != null ? e : played;
            playback.SetSelectedCamera(camera);
            program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), CancellationToken.None);
            await WaitForAsync(() => main.PlaybackVideoControlViewModel != null && played != null);
            // High quality is chosen by default, so the main video starts on the high quality
            // clip.
            Assert.True(main.IsHighQualitySelected);
            Assert.True(main.PlaybackVideoControlViewModel.IsPlayingRecording(played.RecordingClip));

            // Switching quality swaps the clip without moving the position, as the following
            // assertions check.
            main.IsHighQualitySelected = false;

            Assert.True(main.PlaybackVideoControlViewModel.IsPlayingRecording(played.LowQualityClip));
            Assert.Equal(Day.AddHours(8), main.AbsolutePosition);
            // The choice is written to the preferred quality setting, so it is kept beyond this
            // playback.
            Assert.False(program.Resolve<IPreferHigherQualityVideoSetting>().Value);
        }

        /// <summary>
        /// Polls every 20 ms. Each failed check asserts that the elapsed time is still under Wait,
        /// so a condition that is never met fails the test after about 30 seconds.
        /// </summary>
        private static async Task WaitForAsync(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < Wait, "The condition was not met in time.");
                await Task.Delay(20);
            }
        }
    }
}
