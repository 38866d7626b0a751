using System;
using System.Linq;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.Status.Private;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Thumbnails;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Recordings.Timeline.Private.GoToTime.Private;
using CameraCompanion.Recordings.Timeline.Private.Rendering;
using CameraCompanion.Recordings.ToolBar;
using DeviceStandIn;
using Telvonex.UI.Mvvm;
using Telvonex.Vapix.Recordings;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The recordings workspace's parts that load no WPF type, built as the program builds them: the camera list of the
    /// recordings (its thumbnails and the camera played), the tool bar's speed with the recordings muted during
    /// trick-play, the times go to time takes, the playback status, and where the timeline draws each clip. The
    /// workspace's own view model, the timeline's view model and images and the date picker hold WPF types, and the go to
    /// time dialog's view model needs the help launcher (a WPF window): they are not loaded here.
    /// </summary>
    public sealed class RecordingsWorkspaceTests : IDisposable
    {
        /// <summary>
        /// Used only for the devices' addresses, ports and serial numbers; the program itself is
        /// not given the network.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        /// <summary>
        /// Without a network argument, the program has an empty current site and runs posted UI
        /// work at once.
        /// </summary>
        private readonly RecordingsProgram program = new RecordingsProgram();

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public void CamerasHandedToTheRecordingsAreListedAndTheSelectedOneIsPlayed()
        {
            var selection = program.Resolve<ICameraSelectionControlViewModel>();
            var playback = program.Resolve<IPlaybackService>();
            var entrance = RecordingsProgram.CameraOf(network.Cameras[0], "Entrance");
            var yard = RecordingsProgram.CameraOf(network.Cameras[1], "Yard");

            // Adding to an empty list selects the first camera added and hands it to the playback
            // service.
            selection.AddCameras(new[] { entrance, yard });

            Assert.Equal(new[] { "Entrance", "Yard" }, selection.Cameras.Select(item => item.CameraName));
            Assert.Equal("Entrance", selection.SelectedCameraName);
            Assert.Equal(entrance, playback.SelectedCamera);

            // A selection made in the list reaches the playback service at once.
            selection.SelectedCamera = selection.Cameras[1];

            Assert.Equal(yard, playback.SelectedCamera);
        }

        [Fact]
        public void RemovingTheSelectedCameraSelectsTheFirstLeftAndRemovingAllSelectsNone()
        {
            var selection = program.Resolve<ICameraSelectionControlViewModel>();
            var playback = program.Resolve<IPlaybackService>();
            var entrance = RecordingsProgram.CameraOf(network.Cameras[0], "Entrance");
            var yard = RecordingsProgram.CameraOf(network.Cameras[1], "Yard");
            selection.AddCameras(new[] { entrance, yard });

            // Removing the selected camera moves the selection to the first camera left.
            selection.RemoveCameras(new[] { entrance });

            Assert.Equal(new[] { "Yard" }, selection.Cameras.Select(item => item.CameraName));
            Assert.Equal(yard, playback.SelectedCamera);

            selection.RemoveCameras(new[] { yard });

            // Once the list is empty, both the list's selection and the service's are null.
            Assert.Empty(selection.Cameras);
            Assert.Null(selection.SelectedCamera);
            Assert.Null(playback.SelectedCamera);
        }

        [Fact]
        public void ReorderedAndRenamedCamerasFollowTheSiteList()
        {
            var selection = program.Resolve<ICameraSelectionControlViewModel>();
            var entrance = RecordingsProgram.CameraOf(network.Cameras[0], "Entrance");
            var yard = RecordingsProgram.CameraOf(network.Cameras[1], "Yard");
            var hall = RecordingsProgram.CameraOf(network.Cameras[2], "Hall");
            selection.AddCameras(new[] { entrance, yard, hall });

            // UpdateCameras matches cameras by Id, so a new Camera carrying yard's Id renames that
            // entry where it stands in the reordered list.
            selection.ReorderCameras(new[] { hall, entrance, yard });
            selection.UpdateCameras(new[] { new global::CameraCompanion.Cameras.Camera(yard.Id, "Back yard", yard.Address, yard.Port, yard.SerialNumber, yard.Credentials, 0) });

            Assert.Equal(new[] { "Hall", "Entrance", "Back yard" }, selection.Cameras.Select(item => item.CameraName));

            // A reordered list that is not the list shown (a camera added or removed meanwhile) leaves the order.
            selection.ReorderCameras(new[] { yard, entrance });

            Assert.Equal(new[] { "Hall", "Entrance", "Back yard" }, selection.Cameras.Select(item => item.CameraName));
        }

        [Fact]
        public void AChangedCameraIsPlayedAsChangedAndAChangeToAnotherKeepsTheSelection()
        {
            var selection = program.Resolve<ICameraSelectionControlViewModel>();
            var playback = program.Resolve<IPlaybackService>();
            var entrance = RecordingsProgram.CameraOf(network.Cameras[0], "Entrance");
            var yard = RecordingsProgram.CameraOf(network.Cameras[1], "Yard");
            selection.AddCameras(new[] { entrance, yard });
            // Same Id as entrance, with a new name and another device's address: an update of the
            // selected camera, not a new camera.
            var movedEntrance = new global::CameraCompanion.Cameras.Camera(entrance.Id, "Front door", network.Cameras[2].Address, network.Cameras[2].Port, entrance.SerialNumber, entrance.Credentials, 0);

            selection.UpdateCameras(new[] { movedEntrance });

            // Same checks identity: the playback service holds the updated instance and so plays
            // the camera at its new address.
            Assert.Same(movedEntrance, playback.SelectedCamera);

            selection.UpdateCameras(new[] { new global::CameraCompanion.Cameras.Camera(yard.Id, "Back yard", yard.Address, yard.Port, yard.SerialNumber, yard.Credentials, 0) });

            // Updating a camera that is not selected leaves the selected instance and its name as
            // they were.
            Assert.Same(movedEntrance, playback.SelectedCamera);
            Assert.Equal("Front door", selection.SelectedCameraName);
        }

        [Fact]
        public void EachSpeedStepDoublesThePlaybackSpeedAndTheRecordingsAreMutedWhileItIsNotNormal()
        {
            var toolBar = program.Resolve<IPlaybackToolBarViewModel>();
            var volume = program.Resolve<IRecordingsVolumeIndicatorViewModel>();
            var playback = program.Resolve<IPlaybackService>();
            ((ViewModelBase)volume).OnLoaded();

            // Each step above DefaultSpeedRatio doubles the speed and each step below halves it;
            // two steps up give 1 × 2 × 2 = 4.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio + 2;

            Assert.Equal(4.0, playback.SpeedRatio);
            // Any speed other than normal mutes the recordings.
            Assert.True(volume.IsMuted);

            // One step down gives 0.5, and the tool bar keeps the step value it was given.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio - 1;

            Assert.Equal(0.5, playback.SpeedRatio);
            Assert.Equal(toolBar.DefaultSpeedRatio - 1, toolBar.SpeedRatio);
            Assert.True(volume.IsMuted);

            // Back at the default speed, the mute set for trick-play is lifted.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio;

            Assert.Equal(1.0, playback.SpeedRatio);
            Assert.False(volume.IsMuted);
        }

        [Fact]
        public void SpeedBeyondTheSliderKeepsItsEndsAndAMutedRecordingStaysMutedAfterTrickPlay()
        {
            var toolBar = program.Resolve<IPlaybackToolBarViewModel>();
            var volume = program.Resolve<IRecordingsVolumeIndicatorViewModel>();
            var playback = program.Resolve<IPlaybackService>();
            ((ViewModelBase)volume).OnLoaded();
            // The user mutes before any trick-play.
            volume.MuteCommand.Execute(null);

            // The step is clamped to the slider's ends: far above it the speed stays at 32x, and
            // far below it at 1/4x.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio + 100;
            Assert.Equal(32.0, playback.SpeedRatio);

            toolBar.SpeedRatio = -100;
            Assert.Equal(0.25, playback.SpeedRatio);

            // Returning to normal speed does not unmute a recording the user muted.
            toolBar.SpeedRatio = toolBar.DefaultSpeedRatio;
            Assert.True(volume.IsMuted);
        }

        [Fact]
        public void GoToTimeTakesTimesOfTheDayWithOrWithoutSecondsAndRefusesOtherText()
        {
            var rule = program.Resolve<GoToTimeValidationRule>();

            // Hours and minutes, with or without seconds; a one-digit hour is accepted.
            Assert.True(rule.Validate("14:30"));
            Assert.True(rule.Validate("14:30:15"));
            Assert.True(rule.Validate("9:05"));
            // Text that is not a time, an hour past 23, and a time with a date in front are all
            // refused.
            Assert.False(rule.Validate("half past two"));
            Assert.False(rule.Validate("25:00"));
            Assert.False(rule.Validate("2026-12-01 14:30"));
        }

        [Fact]
        public void SearchResultsAndTheVideoStateAreShownAsThePlaybackStatus()
        {
            var status = program.Resolve<IPlaybackStatusControlViewModel>();

            // Searching puts the status into waiting, and a search result ends the wait.
            status.ReportSearching();
            Assert.True(status.IsWaiting);

            // A failed search shows its own status and no video.
            status.ReportSearchResult(SchedulerResult.NoContact);
            Assert.IsType<NoContactStatus>(status.Status);
            Assert.False(status.IsWaiting);
            Assert.False(status.IsShowingVideo);

            // A video state replaces the search status and shows the video.
            status.ReportVideoControlStatus(ActualState.Playing);
            Assert.IsType<PlayingStatus>(status.Status);
            Assert.True(status.IsShowingVideo);

            // A speed other than normal replaces the playing status with the speed status, which
            // writes speeds below 1 as fractions.
            status.ReportSpeedRatio(0.25);
            Assert.Equal("1/4x", ((PlaybackSpeedStatus)status.Status).PlaybackSpeedText);
        }

        [Fact]
        public void InvalidCredentialsAreNotHiddenByNoRecordingAndTheEndOfAFoundRecordingShowsNoRecording()
        {
            var status = program.Resolve<IPlaybackStatusControlViewModel>();

            // A credentials failure stays shown when no recording is reported after it.
            status.ReportSearchResult(SchedulerResult.InvalidCredentials);
            status.ReportNoRecording();
            Assert.IsType<InvalidCredentialsStatus>(status.Status);

            // After recordings were found, a video that reaches its end shows the no-recording
            // status.
            status.ReportSearchResult(SchedulerResult.RecordingsFound);
            status.ReportVideoControlStatus(ActualState.Playing);
            status.ReportVideoControlStatus(ActualState.MediaEnded);
            Assert.IsType<NoRecordingAvailableStatus>(status.Status);
        }

        [Fact]
        public void TheTimelineDrawsEachClipAtItsTimeAcrossTheWidthAndNoClipNarrowerThanAPixel()
        {
            var calculator = program.Resolve<IGeometryCalculator>();
            var day = new DateTimeInterval(new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc), new DateTime(2026, 12, 2, 0, 0, 0, DateTimeKind.Utc));
            // Worked numbers: 2400 px over 24 hours is 100 px an hour, so 06:00-07:30 lands at x
            // 600 with width 150. The clip starting two hours before the day is cut at x 0 and
            // keeps only its hour inside the day, width 100. The one-second clip at noon would be
            // about 0.03 px wide and is widened to 1.
            var clips = new[]
            {
                Clip(day.Start.AddHours(6), day.Start.AddHours(7.5), RecordingCategory.Continuous),
                Clip(day.Start.AddHours(-2), day.Start.AddHours(1), RecordingCategory.Motion),
                Clip(day.Start.AddHours(12), day.Start.AddHours(12).AddSeconds(1), RecordingCategory.Motion)
            };

            // Bars come back in the order of the clips, each as high as the 16 passed in.
            var geometry = calculator.CalculateGeometryData(clips, day, 2400, 16).ToList();

            Assert.Equal(new[] { 600d, 0d, 1200d }, geometry.Select(bar => bar.X));
            Assert.Equal(new[] { 150d, 100d, 1d }, geometry.Select(bar => bar.Width));
            Assert.Equal(new[] { RecordingCategory.Continuous, RecordingCategory.Motion, RecordingCategory.Motion }, geometry.Select(bar => bar.RecordingCategory));
            Assert.All(geometry, bar => Assert.Equal(16d, bar.Height));
        }

        /// <summary>
        /// Builds a clip covering the whole of a recording on the SD disk; the start time's ticks
        /// make each recording's name distinct.
        /// </summary>
        private static RecordingClip Clip(DateTime start, DateTime stop, RecordingCategory category)
        {
            var recording = new Recording("rec-" + start.Ticks, "SD_DISK", 1280, 720, 25f, start, stop, category, RecordingStatus.Ok, false);
            return new RecordingClip(recording, start, stop);
        }
    }
}
