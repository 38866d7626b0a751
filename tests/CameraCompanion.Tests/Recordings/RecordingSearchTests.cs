/*
 * Runs the recording search, the camera time-difference helper and recording playback against a
 * StandInNetwork camera with an SD disk, added to a site by a StandInProgram. The constructor
 * wires network, program and device, and Dispose releases program and network. SearchAsync
 * subscribes to SearchStarted before calling Search, then waits for this camera's result task,
 * bounding each wait by Wait so a stalled search fails the test instead of hanging it. The
 * configuration test reads the camera configuration through an Observer, and the playback test
 * gathers frames in a FrameCollector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Cameras;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Media.Streaming;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.Playback;
using CameraCompanion.Recordings.Private;
using CameraCompanion.Recordings.Timeline;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.MediaStreaming;
using Telvonex.Vapix.DateAndTime;
using Telvonex.Vapix.Recordings;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The recording search against the stand-in camera: recordings its recording rules make while on, a recording still
    /// being made ending at the camera's own time, and a recording pulled as fast as it is read.
    /// </summary>
    public sealed class RecordingSearchTests : IDisposable
    {
        /// <summary>
        /// Bound on every awaited step; the playback test also uses it to show a 90-second
        /// recording arrives in at most 45 seconds.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(45);

        /// <summary>
        /// Started in the field initialiser so the constructor body can build the program on it.
        /// </summary>
        private readonly StandInNetwork network = StandInNetwork.Start();
        private readonly StandInProgram program;
        private readonly StandInDevice device;
        private readonly Camera camera;

        public RecordingSearchTests()
        {
            program = new StandInProgram(network);
            device = network.Cameras[1];
            // The disk is mounted before the camera is added to the site.
            device.SetDisk("SD_DISK", "mounted", "fat32");
            camera = program.AddToSite(device);
        }

        public void Dispose()
        {
            // The program is disposed before the network it was built on.
            program.Dispose();
            network.Dispose();
        }

        [Fact]
        public async Task ContinuousRecordingTurnedOnRecordsUntilTurnedOff()
        {
            var service = program.Resolve<ICameraConfigurationService>();
            var observer = new Observer();
            // The observer is registered before the repair so Last is filled by the configuration
            // update; if no update arrived, Last stays null and the next line throws.
            service.RegisterConfigurationObserver(camera, observer);
            await service.RepairConfigurationErrorAsync(camera);
            var continuous = observer.Last.ContinuousRecordConfiguration;
            // Times are read from the device clock, as recording times are in camera time.
            var turnedOn = device.UtcTime;

            // Every argument is copied from the current continuous configuration except the
            // fourth, which is set to true.
            await service.SetCameraRecordConfigurationAsync(new CameraRecordConfiguration(continuous.RecordingType, continuous.StreamProfile,
                continuous.StorageId, true, continuous.Schedules, continuous.MotionDetectionWindow, continuous.ActiveScheduleIds,
                continuous.PreBuffer, continuous.PostBuffer, continuous.ConditionDescriptions, continuous.EnabledActionRuleNames), camera);

            // One second of slack before turnedOn allows for clock granularity; Single fails if
            // none or more than one continuous recording matches.
            var ongoing = (await SearchTodayAsync()).Single(r => r.RecordingCategory == RecordingCategory.Continuous && r.StartTime >= turnedOn.AddSeconds(-1));
            Assert.Equal(RecordingStatus.Recording, ongoing.Status);
            Assert.InRange(ongoing.StartTime, turnedOn.AddSeconds(-1), device.UtcTime);
            Assert.Equal("SD_DISK", ongoing.DiskId);
            var resolution = continuous.StreamProfile.VideoResolution;
            Assert.Equal(resolution.Width, ongoing.Width);
            Assert.Equal(resolution.Height, ongoing.Height);

            await service.DeactivateRecordConfigurationsAsync(camera);
            var turnedOff = device.UtcTime;

            // After deactivation the same recording must report Ok and a stop time between its
            // start and turnedOff.
            var stopped = (await SearchTodayAsync()).Single(r => r.RecordingId == ongoing.RecordingId);
            Assert.Equal(RecordingStatus.Ok, stopped.Status);
            Assert.InRange(stopped.StopTime, ongoing.StartTime, turnedOff);
            // A second search must give the identical stop time, so a finished recording's end
            // does not drift with the camera clock.
            Assert.Equal(stopped.StopTime, (await SearchTodayAsync()).Single(r => r.RecordingId == ongoing.RecordingId).StopTime);
        }

        [Fact]
        public async Task RecordingStillBeingMadeEndsAtTheCamerasTime()
        {
            // The camera's clock runs an hour ahead of this computer's.
            var cameraNow = DateTime.UtcNow.AddHours(1);
            // With the camera an hour ahead, the helper must report about +60 minutes; one minute
            // of slack either way absorbs request latency.
            await program.Resolve<IDateClient>().SetDateAndTimeAsync(device.AdminVapixDevice(), cameraNow);
            var difference = await program.Resolve<ITimeDifferenceHelper>().GetTimeDifferenceAsync(device.AdminVapixDevice(), CancellationToken.None);
            Assert.InRange(difference, TimeSpan.FromMinutes(59), TimeSpan.FromMinutes(61));

            var start = device.UtcTime.AddMinutes(-10);
            // A null stop time marks the recording as still being made; it started ten minutes
            // before the camera's own time.
            var made = device.AddRecording("SD_DISK", 1, start, null, "ACC_Motion", 1920, 1080, 15);

            var found = (await SearchAsync(new DateTimeInterval(start.AddHours(-2), start.AddHours(2)))).Single(r => r.RecordingId == made.Id);

            Assert.Equal(RecordingCategory.Motion, found.RecordingCategory);
            // Ending at the camera's time gives about ten minutes; ending at this computer's time,
            // an hour behind, would give about minus fifty.
            Assert.InRange(found.StopTime - found.StartTime, TimeSpan.FromMinutes(9), TimeSpan.FromMinutes(11));
        }

        [Fact]
        public void StopTimeOfARecordingIsItsOwnOrTheCamerasTimeAndNeverBeforeItsStart()
        {
            var helper = program.Resolve<ITimeDifferenceHelper>();
            var search = new DateTime(2026, 12, 1, 12, 0, 0, DateTimeKind.Utc);
            var start = search.AddMinutes(-5);
            var local = new DateTimeOffset(start, TimeSpan.Zero);

            // A known stop time is returned as is (one minute before the search time), whatever
            // the difference.
            Assert.Equal(search.AddMinutes(-1), helper.GetAdjustedStopTime(search, start, local, search.AddMinutes(-1), TimeSpan.FromHours(1)));
            // With no stop time the result is the search time plus the difference: two minutes
            // after it.
            Assert.Equal(search.AddMinutes(2), helper.GetAdjustedStopTime(search, start, local, null, TimeSpan.FromMinutes(2)));
            // A difference of minus ten minutes would end five minutes before the start, so the
            // start is returned instead.
            Assert.Equal(start, helper.GetAdjustedStopTime(search, start, local, null, TimeSpan.FromMinutes(-10)));
        }

        [Fact]
        public async Task RecordingPulledArrivesWholeFasterThanItWasRecorded()
        {
            // The 90 seconds of motion at 15 fps on the SD card, read for an export.
            var recording = device.Recordings.Single(r => r.StartTime == new DateTime(2026, 12, 1, 10, 15, 0, DateTimeKind.Utc));
            var output = new FrameCollector();
            // The thread reads from the recording's start to its stop at the recording's frame
            // rate into the collector.
            var thread = program.Resolve<IFilterThreadProvider>().CreateRecordingOutputThread(
                new MediaServerInformation(camera.Address, camera.Port, device.AdminCredentials, 0),
                recording.Id, recording.StartTime, recording.StopTime.Value, output, "Export", recording.FrameRate);

            // The Func resolved from the container turns the thread into a runner.
            var run = program.Resolve<Func<IFilterThread, IFilterChainRunner>>()(thread).ExecuteAsync(CancellationToken.None);

            // WhenAny returns run only if it finishes within Wait, so a stalled pull fails here;
            // awaiting run afterwards rethrows any exception it ended with.
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(Wait)));
            await run;
            var video = output.Frames.Where(frame => frame.MajorFormat == MajorFormat.Video).ToList();
            // 90 seconds at 15 fps is 1350 video frames; other formats are left out of the count.
            Assert.Equal(90 * 15, video.Count);
            Assert.Equal(recording.StartTime, video.First().StartTime);
            // The last frame begins one frame period (1/15 s, about 66.7 ms) before the stop time,
            // checked to within a millisecond.
            Assert.Equal(recording.StopTime.Value.AddSeconds(-1.0 / 15), video.Last().StartTime, TimeSpan.FromMilliseconds(1));
        }

        private Task<IList<Recording>> SearchTodayAsync()
        {
            // The day comes from the device clock so the search covers the camera's current day
            // even when the clocks differ.
            var today = device.UtcTime.Date;
            return SearchAsync(new DateTimeInterval(today, today.AddDays(1)));
        }

        private async Task<IList<Recording>> SearchAsync(DateTimeInterval interval)
        {
            var service = program.Resolve<IRecordingService>();
            var started = new TaskCompletionSource<SearchStartedEventArgs>();
            // TrySetResult keeps a second SearchStarted from throwing on an already completed
            // source.
            EventHandler<SearchStartedEventArgs> handler = (s, e) => started.TrySetResult(e);
            // Subscribing before Search ensures the start event is not missed.
            service.SearchStarted += handler;
            try
            {
                service.Search(interval, CancellationToken.None);
                // The first wait yields the started search, the second the result task for this
                // camera only.
                var result = await (await started.Task.WaitAsync(Wait)).SearchResultTasks[camera.Id].WaitAsync(Wait);
                Assert.Equal(SearchResultType.Ok, result.ResultType);
                return result.FoundRecordings;
            }
            finally
            {
                // Unsubscribing in finally detaches the handler even when an assertion fails.
                service.SearchStarted -= handler;
            }
        }

        private sealed class FrameCollector : IMediaFrameWriteFilter
        {
            /// <summary>
            /// Write is called from the playback thread while the test reads Frames, so both take
            /// the same lock.
            /// </summary>
            private readonly List<MediaFrame> frames = new List<MediaFrame>();

            public IReadOnlyList<MediaFrame> Frames
            {
                get
                {
                    lock (frames)
                    {
                        // Returns a copy taken under the lock, so callers can enumerate it while
                        // frames keep arriving.
                        return frames.ToList();
                    }
                }
            }

            public void Start()
            {
            }

            public void Stop()
            {
            }

            public void Write(MediaFrame mediaFrame)
            {
                lock (frames)
                {
                    frames.Add(mediaFrame);
                }
            }
        }

        private class Observer : ICameraConfigurationObserver
        {
            /// <summary>
            /// Holds the latest configuration reported; null until the first update.
            /// </summary>
            public CameraConfiguration Last { get; private set; }

            public void CameraConfigurationUpdated(CameraConfiguration cameraConfiguration)
            {
                Last = cameraConfiguration;
            }
        }
    }

    internal static class StandInDeviceExtensions
    {
        public static Telvonex.Vapix.VapixDevice AdminVapixDevice(this StandInDevice device)
        {
            // Builds a VAPIX device for the camera's address and port with its admin credentials,
            // for calls the tests make directly.
            return new Telvonex.Vapix.VapixDevice(device.Address, device.Port, device.AdminCredentials);
        }
    }
}
