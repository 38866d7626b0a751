/*
 * Searches a day's recordings of the second StandInNetwork camera and plays them through the
 * program's playback services, checking the events they raise and the stream a playback video
 * reads from the camera. The constructor mounts the device's SD disk, adds the camera, resolves
 * the playback service and clock, and subscribes to ScheduleTriggered and SearchStatusUpdated,
 * copying each event under a lock into a list. Tests call Search, which asks IRecordingService for
 * the whole day, then poll those lists through TriggerAsync and StatusAsync for the first event
 * that matches a condition, for up to 30 seconds. Clock moves, timeline previews and video state
 * changes are then checked against the clock's position and the later triggers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Parameters;
using CameraCompanion.Media.Status;
using CameraCompanion.Media.StreamingSessions;
using CameraCompanion.Media.Video;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Dewarp;
using Telvonex.MediaStreaming;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// A day's recordings of a stand-in camera searched and played through the program's playback: the recording search,
    /// the schedules, the playback clock and service, the timeline's preview, and the playback video's stream from the camera. The second camera
    /// of devices.json holds on its SD card a morning of continuous recording (08:00-09:00 on 2026-12-01, high and low
    /// quality) and two motion recordings (10:15-10:16:30, 10:40-10:41).
    /// </summary>
    public sealed class PlaybackTests : IDisposable
    {
        /// <summary>
        /// Bounds each wait for an event and the read of a video stream.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(30);
        /// <summary>
        /// Midnight UTC of the day the recordings lie in; every time used is an offset from it.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2026, 12, 1, 0, 0, 0, DateTimeKind.Utc);

        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;
        private readonly IPlaybackService playback;
        private readonly IClockService clock;
        /// <summary>
        /// Filled by the ScheduleTriggered handler in arrival order; read only through Triggers,
        /// which copies it under the same lock.
        /// </summary>
        private readonly List<ScheduleTriggeredEventArgs> triggers = new List<ScheduleTriggeredEventArgs>();
        /// <summary>
        /// Filled by the SearchStatusUpdated handler; StatusAsync searches it under the same lock.
        /// </summary>
        private readonly List<SearchStatusEventArgs> statuses = new List<SearchStatusEventArgs>();

        public PlaybackTests()
        {
            program = new StandInProgram(network);
            device = network.Cameras[1];
            // Mounted so the search finds the SD card's recordings; other tests unmount it to have
            // none.
            device.SetDisk("SD_DISK", "mounted", "fat32");
            camera = program.AddToSite(device);

            playback = program.Resolve<IPlaybackService>();
            clock = program.Resolve<IClockService>();
            // Each handler locks its list because TriggerAsync and StatusAsync read the lists
            // while events keep arriving.
            playback.ScheduleTriggered += (s, e) =>
            {
                lock (triggers)
                {
                    triggers.Add(e);
                }
            };
            playback.SearchStatusUpdated += (s, e) =>
            {
                lock (statuses)
                {
                    statuses.Add(e);
                }
            };
        }

        public void Dispose()
        {
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task DaysRecordingsOfACameraAreListedAndPlayedFromAPosition()
        {
            // Selected before Search so the first clip triggered is this camera's.
            playback.SetSelectedCamera(camera);
            Search();

            // The search starts the first recording of the day.
            var first = await TriggerAsync(e => e.RecordingClip != null);
            Assert.Equal(Day.AddHours(8), first.PlaybackStart);
            Assert.Equal(RecordingCategory.Continuous, first.RecordingClip.RecordingCategory);
            Assert.Equal(1920, first.RecordingClip.Recording.Width);
            Assert.Equal(RecordingCategory.Low, first.LowQualityClip.RecordingCategory);
            Assert.Equal(Day.AddHours(9), first.RecordingClip.ClipStopTime);
            // The main video's height follows the high-quality clip, 1920 by 1080.
            Assert.Equal(1080, playback.GetMainVideoClipHeight());

            // Played from a position: the camera's frames from there, those before it only to decode.
            var position = Day.AddHours(8).AddMinutes(30).AddMilliseconds(500);
            clock.MoveToPosition(position);
            // Matches only a trigger at exactly the moved position, not the earlier one at 08:00.
            var moved = await TriggerAsync(e => e.RecordingClip != null && e.PlaybackStart == position);
            var clip = moved.RecordingClip;

            // Started before the playback video is created and its ConnectionUrl read.
            program.Resolve<IStreamingSessionService>().Start();
            var video = program.Resolve<Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel>>()(
                new PlaybackVideoParameters(program.Resolve<IPlaybackStatusControlViewModel>(), camera, clip, false));
            // Takes the offset within the recording, here 30 min 0.5 s, and AbsolutePosition adds
            // it back to the recording's start.
            video.ChangePosition(moved.PlaybackStart - clip.RecordingStartTime);
            Assert.Equal(position, video.AbsolutePosition);

            // The first 20 frames are enough to hold the stream info, the media type and the
            // frames up to the position.
            var frames = await ReadFramesAsync(video.ConnectionUrl, 20);
            var streamInfo = Encoding.UTF8.GetString(frames.First(frame => frame.MajorFormat == MajorFormat.StreamInfo).GetData());
            // The offset in ticks: 1800.5 s is 18,005,000,000 ticks of 100 ns.
            Assert.Contains("position=" + (position - clip.RecordingStartTime).Ticks, streamInfo);
            Assert.Equal("video h264 1920 1080", ((MediaTypeFrame)frames.First(frame => frame.MajorFormat == MajorFormat.MediaType)).MediaTypes.VideoMediaType.ToString());
            var videoFrames = frames.Where(frame => frame.MajorFormat == MajorFormat.Video).ToList();
            // The first video frame is the sync point at 08:30:00, before the position, sent only
            // so the decoder can start.
            Assert.Equal(Day.AddHours(8).AddMinutes(30), videoFrames[0].StartTime);
            Assert.True(videoFrames[0].IsSyncPoint && videoFrames[0].IsPreroll);
            var shown = videoFrames.First(frame => !frame.IsPreroll);
            // The first shown frame lies within one frame interval, 1/15 s, after the position.
            Assert.InRange(shown.StartTime, position, position.AddSeconds(1.0 / 15));
            Assert.All(videoFrames.Where(frame => frame.StartTime < position), frame => Assert.True(frame.IsPreroll));
            Assert.Contains("recording " + clip.RecordingId, Encoding.UTF8.GetString(shown.GetData()));
        }

        [Fact]
        public async Task NextAndPreviousRecordingAndJumpsMoveTheClockBetweenTheCamerasRecordings()
        {
            playback.SetSelectedCamera(camera);
            Search();
            await TriggerAsync(e => e.RecordingClip != null);

            clock.MoveToPosition(Day.AddHours(8).AddMinutes(30));
            // From inside the continuous recording, next goes to the 10:15 motion recording's
            // start.
            playback.NextRecording();
            Assert.Equal(Day.AddHours(10).AddMinutes(15), clock.Position);

            // Within a second of a recording's start, previous goes to the recording before; later, to its own start.
            clock.MoveToPosition(Day.AddHours(10).AddMinutes(15).AddMilliseconds(500));
            // 10:15:00.500 is within a second of that recording's start, so previous goes back to
            // the 08:00 recording.
            playback.PreviousRecording();
            Assert.Equal(Day.AddHours(8), clock.Position);
            clock.MoveToPosition(Day.AddHours(10).AddMinutes(16));
            // 10:16 is a minute into the recording, so previous goes to its own 10:15 start.
            playback.PreviousRecording();
            Assert.Equal(Day.AddHours(10).AddMinutes(15), clock.Position);

            // A jump back out of a recording lands that far before the end of the one before; a jump forward into a gap
            // goes on to the next recording.
            clock.MoveToPosition(Day.AddHours(10).AddMinutes(15).AddSeconds(2));
            playback.JumpBackward();
            // From 10:15:02 the jump back lands at 08:59:55, five seconds before the continuous
            // recording's 09:00 end.
            Assert.Equal(Day.AddHours(9).AddSeconds(-5), clock.Position);
            clock.MoveToPosition(Day.AddHours(10).AddMinutes(16).AddSeconds(28));
            // From 10:16:28 the jump forward would land past the recording's 10:16:30 end, in a
            // gap, so the clock goes on to 10:40.
            playback.JumpForward();
            Assert.Equal(Day.AddHours(10).AddMinutes(40), clock.Position);

            // At the last recording there is no next: the clock goes to its end, where nothing is played.
            playback.NextRecording();
            // The end of the last recording, 10:41.
            Assert.Equal(Day.AddHours(10).AddMinutes(41), clock.Position);
            Assert.Equal(ScheduleTrigger.NoRecordingAvailable, Triggers().Last(e => e.CameraId == camera.Id).Trigger);
        }

        [Fact]
        public async Task ClockFollowsTheMainVideoOnlyOnceItsPlaybackStartedAndTellsWhenARecordingIsLeft()
        {
            playback.SetSelectedCamera(camera);
            Search();
            await TriggerAsync(e => e.RecordingClip != null);

            clock.MoveToPosition(Day.AddHours(9).AddSeconds(-2));
            // Ignored: until StartAcceptTickUpdates the clock keeps the position set by
            // MoveToPosition.
            clock.UpdateTick(Day.AddHours(9).AddSeconds(-1));
            Assert.Equal(Day.AddHours(9).AddSeconds(-2), clock.Position);

            clock.StartAcceptTickUpdates();
            // A tick to 09:00:01, one second past the continuous recording's end.
            clock.UpdateTick(Day.AddHours(9).AddSeconds(1));

            Assert.Equal(Day.AddHours(9).AddSeconds(1), clock.Position);
            var left = Triggers().Last(e => e.CameraId == camera.Id);
            // The trigger for leaving the recording is a continuation of the playback, not a new
            // start, and says BeforePlayback.
            Assert.True(left.IsContinuation);
            Assert.Equal(ScheduleTrigger.BeforePlayback, left.Trigger);
        }

        [Fact]
        public async Task APositionChosenWhilePreviewingOnTheTimelineMovesTheClockWhenThePreviewEndsAndItsClipFollowsTheSchedule()
        {
            var timeline = program.Resolve<ITimelineService>();
            var ticks = new List<DateTime>();
            // Records the timeline's tick positions under a lock, as the triggers are recorded.
            timeline.Tick += (s, e) =>
            {
                lock (ticks)
                {
                    ticks.Add(e.Position);
                }
            };
            playback.SetSelectedCamera(camera);
            Search();
            // Waits until the timeline holds the same 08:00 clip as the trigger, so the preview
            // starts from a settled state.
            await TriggerAsync(e => e.RecordingClip != null && e.RecordingClip == timeline.RecordingClip && e.PlaybackStart == Day.AddHours(8));

            var chosen = Day.AddHours(10).AddMinutes(15).AddSeconds(30);
            timeline.IsPreviewing = true;
            timeline.Position = chosen;

            // While previewing, setting the timeline's position ticks with it but leaves the clock
            // at 08:00.
            Assert.Equal(Day.AddHours(8), clock.Position);
            lock (ticks)
            {
                Assert.Equal(chosen, ticks.Last());
            }

            timeline.IsPreviewing = false;

            // Ending the preview moves the clock to the chosen 10:15:30 at once; the clip of the
            // 10:15 recording follows through a trigger.
            Assert.Equal(chosen, clock.Position);
            var moved = await TriggerAsync(e => e.PlaybackStart == chosen && e.RecordingClip != null && e.RecordingClip == timeline.RecordingClip);
            Assert.Equal(Day.AddHours(10).AddMinutes(15), moved.RecordingClip.RecordingStartTime);
        }

        [Fact]
        public async Task PlaybackVideoFollowsPauseAndTellsItsPositionAndEnd()
        {
            playback.SetSelectedCamera(camera);
            Search();
            var clip = (await TriggerAsync(e => e.RecordingClip != null)).RecordingClip;
            program.Resolve<IStreamingSessionService>().Start();
            var video = program.Resolve<Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel>>()(
                new PlaybackVideoParameters(program.Resolve<IPlaybackStatusControlViewModel>(), camera, clip, false));
            // Plain counters, asserted right after each setter, so the events are expected to be
            // raised during the setter call.
            var positions = 0;
            var ends = 0;
            video.PositionChanged += (s, e) => positions++;
            video.PlaybackEnded += (s, e) => ends++;
            // One minute into the clip, so IsPlayingRecording is true for it.
            video.ChangePosition(TimeSpan.FromMinutes(1));
            Assert.True(video.IsPlayingRecording(clip));

            playback.Pause();
            // The playback service's pause and play reach the video as its RequestedState.
            Assert.Equal(RequestedState.Pause, video.RequestedState);
            playback.Play();
            Assert.Equal(RequestedState.Play, video.RequestedState);

            // The video reports where it is, then that its stream ended.
            ((PlaybackVideoControlViewModel)video).Position = TimeSpan.FromMinutes(2);
            Assert.Equal(1, positions);
            Assert.Equal(clip.RecordingStartTime.AddMinutes(2), video.AbsolutePosition);
            // MediaEnded raises PlaybackEnded once.
            video.ActualState = ActualState.MediaEnded;
            Assert.Equal(1, ends);
        }

        /// <summary>
        /// The playback video's dewarp members (the live view's main video has the same, from the same parameters cache,
        /// but its view model holds WPF types). The dewarp view given back by the view's behaviour is a DewarpData, a WPF
        /// type, and is not made here.
        /// </summary>
        [Fact]
        public async Task PlaybackVideoOfAFisheyeCameraIsDewarpedWithTheCamerasTiltOrientation()
        {
            device.SetParameter("Properties.Image.Dewarp", "yes");
            device.SetParameter("ImageSource.I0.CameraTiltOrientation", "-90");
            // Refreshed after both parameters are set, so the video built below reads dewarp
            // support and the tilt from the cache.
            await program.Resolve<IDeviceParametersCache>().GetRefreshedParametersAsync(camera.Id, CancellationToken.None);
            playback.SetSelectedCamera(camera);
            Search();
            var clip = (await TriggerAsync(e => e.RecordingClip != null)).RecordingClip;
            var video = program.Resolve<Func<PlaybackVideoParameters, IPlaybackVideoControlViewModel>>()(
                new PlaybackVideoParameters(program.Resolve<IPlaybackStatusControlViewModel>(), camera, clip, false));

            // Loading reads the cached parameters; a tilt of -90 comes out as Ceiling.
            await ((PlaybackVideoControlViewModel)video).OnLoadedAsync();

            Assert.Equal(TiltOrientation.Ceiling, video.TiltOrientation);
            Assert.True(video.IsDewarpEffectSupported);
        }

        [Fact]
        public async Task CameraWithoutMountedDiskHasNoRecordingsToPlay()
        {
            // Unmounted before the search, so the camera offers no recordings.
            device.SetDisk("SD_DISK", "unmounted", "fat32");
            playback.SetSelectedCamera(camera);
            Search();

            var completed = await StatusAsync(e => e.SearchStatus == SearchStatus.Completed);
            Assert.Equal(SchedulerResult.NoRecordingsFound, completed.SchedulerResult);
            // No trigger ever carried a clip.
            Assert.DoesNotContain(Triggers(), e => e.RecordingClip != null);
        }

        [Fact]
        public async Task SearchRefusedByTheCameraOrWithoutContactSaysSo()
        {
            var wrongPassword = program.AddToSite(network.Cameras[0]);
            // The program then holds a password the camera does not accept.
            program.Resolve<ICameraService>().ChangePassword(wrongPassword.Id, "wrong");
            // An unknown camera at a loopback port from FreePort, which the search reports as
            // NoContact.
            var unreachable = new Camera(new CameraId(Guid.NewGuid()), "gone", "127.0.0.1", StandInProgram.FreePort(), "5CF2A0199999", new NetworkCredential("root", "pass"), 0);
            program.Resolve<ICameraService>().AddRange(new[] { unreachable });

            // One search covers every camera on the site, so each of the three gets its own
            // completed status.
            Search();

            Assert.Equal(SchedulerResult.InvalidCredentials, (await StatusAsync(e => e.CameraId == wrongPassword.Id && e.SearchStatus == SearchStatus.Completed)).SchedulerResult);
            Assert.Equal(SchedulerResult.NoContact, (await StatusAsync(e => e.CameraId == unreachable.Id && e.SearchStatus == SearchStatus.Completed)).SchedulerResult);
            Assert.Equal(SchedulerResult.RecordingsFound, (await StatusAsync(e => e.CameraId == camera.Id && e.SearchStatus == SearchStatus.Completed)).SchedulerResult);
        }

        [Fact]
        public async Task SearchCanceledForAnotherDayIsReportedCanceled()
        {
            using (var canceled = new CancellationTokenSource())
            {
                // Canceled before Search is called; the source is disposed right after, and the
                // search still completes with Canceled.
                canceled.Cancel();
                program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), canceled.Token);
            }

            var completed = await StatusAsync(e => e.CameraId == camera.Id && e.SearchStatus == SearchStatus.Completed);
            Assert.Equal(SchedulerResult.Canceled, completed.SchedulerResult);
        }

        private void Search()
        {
            program.Resolve<IRecordingService>().Search(new DateTimeInterval(Day, Day.AddDays(1)), CancellationToken.None);
        }

        private List<ScheduleTriggeredEventArgs> Triggers()
        {
            lock (triggers)
            {
                // A copy, so callers enumerate it without holding the lock while events keep
                // arriving.
                return triggers.ToList();
            }
        }

        private async Task<ScheduleTriggeredEventArgs> TriggerAsync(Func<ScheduleTriggeredEventArgs, bool> condition)
        {
            var deadline = DateTime.UtcNow + Wait;
            while (DateTime.UtcNow < deadline)
            {
                // Only this class's camera, and the earliest matching event in arrival order.
                var found = Triggers().FirstOrDefault(e => e.CameraId == camera.Id && condition(e));
                if (found != null)
                {
                    return found;
                }

                await Task.Delay(20);
            }

            // Reached after 30 s of polling every 20 ms without a match.
            throw new TimeoutException("No such schedule trigger.");
        }

        private async Task<SearchStatusEventArgs> StatusAsync(Func<SearchStatusEventArgs, bool> condition)
        {
            var deadline = DateTime.UtcNow + Wait;
            while (DateTime.UtcNow < deadline)
            {
                lock (statuses)
                {
                    // Not filtered by camera; the conditions name the camera themselves.
                    var found = statuses.FirstOrDefault(condition);
                    if (found != null)
                    {
                        return found;
                    }
                }

                await Task.Delay(20);
            }

            throw new TimeoutException("No such search status.");
        }

        private static async Task<List<MediaFrame>> ReadFramesAsync(Uri url, int count)
        {
            var frames = new List<MediaFrame>();
            using (var client = new HttpClient())
            using (var timeout = new CancellationTokenSource(Wait))
            using (var response = await client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, timeout.Token))
            using (var stream = await response.Content.ReadAsStreamAsync(timeout.Token))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                while (frames.Count < count)
                {
                    var frame = await MediaFrameFormat.ReadAsync(stream, timeout.Token);
                    // Null means the stream ended before the requested count of frames.
                    Assert.NotNull(frame);
                    frames.Add(frame);
                }
            }

            return frames;
        }
    }
}
