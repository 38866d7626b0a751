/*
 * Checks the playback scheduler, resolved from a container built with CameraCompanionModule, and
 * the static RecordingSplitter helpers, using recordings placed by minute offsets from one fixed
 * UTC base time. Each test builds recordings, schedules or trims them, and compares the resulting
 * clip lists as "id start-stop" strings in minutes from that base, so one string shows both which
 * recording was chosen and where it was cut. xUnit creates a new instance for each fact, so every
 * test gets its own container, released through Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autofac;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings;
using CameraCompanion.Recordings.Playback.Scheduling;
using CameraCompanion.Recordings.Timeline;
using Telvonex.Vapix.Recordings;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The rules the playback schedules rest on: a camera's recordings split into clips at every start and stop, and among
    /// clips at the same time the one played (best quality, then priority: motion, continuous, low), the one kept by the
    /// thumbnails (lowest quality) and the one the timeline shows (highest priority).
    /// </summary>
    public sealed class RecordingScheduleTests : IDisposable
    {
        /// <summary>
        /// Base time for every recording and every printed minute: Minutes subtracts it, so a clip
        /// starting at Eight.AddMinutes(20) reads as "20".
        /// </summary>
        private static readonly DateTime Eight = new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc);

        private readonly IContainer container;

        public RecordingScheduleTests()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            container = builder.Build();
        }

        public void Dispose()
        {
            container.Dispose();
        }

        [Fact]
        public void OverlappingRecordingsAreSplitAndTheBestClipIsPlayedAtEachTime()
        {
            // Continuous and low span 0-60 and motion covers 20-21, so the splitter cuts at 20 and
            // 21; motion has the same size and frame rate as continuous and wins on priority only
            // for that minute, while low is the lowest quality in every piece.
            var continuous = Recording("cont", 1920, 1080, 15, 0, 60, RecordingCategory.Continuous);
            var low = Recording("low", 640, 360, 10, 0, 60, RecordingCategory.Low);
            var motion = Recording("motion", 1920, 1080, 15, 20, 21, RecordingCategory.Motion);

            var scheduled = Schedule(continuous, low, motion);

            Assert.Equal(new[] { "cont 0-20", "motion 20-21", "cont 21-60" }, Describe(scheduled.RecordingClips));
            Assert.Equal(new[] { "low 0-20", "low 20-21", "low 21-60" }, Describe(scheduled.LowQualityClips));
            Assert.Equal(new[] { "cont 0-20", "motion 20-21", "cont 21-60" }, Describe(scheduled.TimelineClips));
        }

        [Fact]
        public void HigherQualityIsPlayedBeforePriorityAndTheTimelineShowsPriority()
        {
            // A continuous recording in better quality than the motion recording beside it.
            var continuous = Recording("cont", 1920, 1080, 30, 0, 10, RecordingCategory.Continuous);
            // Continuous at 1920x1080 outplays motion at 1280x720 despite its lower priority, yet
            // the timeline shows motion; at equal size "fast" (15 fps) beats "slow" (10 fps), so
            // frame rate decides after size.
            var motion = Recording("motion", 1280, 720, 30, 0, 10, RecordingCategory.Motion);
            var sameSizeFaster = Recording("fast", 1920, 1080, 15, 10, 20, RecordingCategory.Continuous);
            var sameSizeSlower = Recording("slow", 1920, 1080, 10, 10, 20, RecordingCategory.Motion);

            var scheduled = Schedule(continuous, motion, sameSizeFaster, sameSizeSlower);

            Assert.Equal(new[] { "cont 0-10", "fast 10-20" }, Describe(scheduled.RecordingClips));
            Assert.Equal(new[] { "motion 0-10", "slow 10-20" }, Describe(scheduled.LowQualityClips));
            Assert.Equal(new[] { "motion 0-10", "slow 10-20" }, Describe(scheduled.TimelineClips));
        }

        [Fact]
        public void ClipsAreCutToTheSearchInterval()
        {
            // With the interval 10-35, the cuts at 20 (low starts) and 30 (continuous stops) give
            // three pieces: 10-20 has only continuous, 20-30 both, and 30-35 only low, cut at the
            // interval's end.
            var continuous = Recording("cont", 1920, 1080, 15, 0, 30, RecordingCategory.Continuous);
            var low = Recording("low", 640, 360, 10, 20, 40, RecordingCategory.Low);
            var interval = new DateTimeInterval(Eight.AddMinutes(10), Eight.AddMinutes(35));

            var scheduled = container.Resolve<IRecordingScheduler>().ScheduleRecordings(new CameraId(Guid.NewGuid()), new[] { continuous, low }, interval);

            Assert.Equal(new[] { "cont 10-20", "cont 20-30", "low 30-35" }, Describe(scheduled.RecordingClips));
            Assert.Equal(new[] { "cont 10-20", "low 20-30", "low 30-35" }, Describe(scheduled.LowQualityClips));
        }

        [Fact]
        public void ShortClipOfItsOwnBetweenTwoOtherClipsIsDropped()
        {
            // Three seconds of low quality alone after a continuous recording, and three seconds between two recordings.
            var continuous = Recording("cont", 1920, 1080, 15, 0, 20, RecordingCategory.Continuous);
            // 0.05 minutes is three seconds; lowAfter has continuous before it but a gap after it,
            // whereas lowBetween sits directly between before and after, and the expectations keep
            // the first and drop the second.
            var lowAfter = Recording("lowAfter", 640, 360, 10, 20, 20.05, RecordingCategory.Low);
            var lowBetween = Recording("lowBetween", 640, 360, 10, 30, 30.05, RecordingCategory.Low);
            var before = Recording("before", 1920, 1080, 15, 25, 30, RecordingCategory.Continuous);
            var after = Recording("after", 1920, 1080, 15, 30.05, 35, RecordingCategory.Motion);

            // Trimming works on an already scheduled result, so the scheduler runs first and its
            // clip lists are then pruned.
            var trimmed = RecordingSplitter.TrimRecordingClips(Schedule(continuous, lowAfter, before, lowBetween, after));

            Assert.Equal(new[] { "cont 0-20", "lowAfter 20-20.05", "before 25-30", "after 30.05-35" }, Describe(trimmed.RecordingClips));
            Assert.Equal(new[] { "cont 0-20", "lowAfter 20-20.05", "before 25-30", "after 30.05-35" }, Describe(trimmed.LowQualityClips));
        }

        [Fact]
        public void RecordingsOfEqualQualityThatOverlapAreTrimmedToFollowEachOther()
        {
            // First (0-10) and second (8-20) have the same size and frame rate and overlap at
            // 8-10, so first is cut back to end at 8; other has lower quality and keeps its full
            // 5-15.
            var first = Recording("first", 1920, 1080, 15, 0, 10, RecordingCategory.Continuous);
            var second = Recording("second", 1920, 1080, 15, 8, 20, RecordingCategory.Continuous);
            var other = Recording("other", 640, 360, 10, 5, 15, RecordingCategory.Low);

            // The input is given out of order, and the expected list is in start order.
            var trimmed = RecordingSplitter.TrimOverlappingRecordings(new[] { second, first, other }).ToList();

            Assert.Equal(new[] { "first 0-8", "other 5-15", "second 8-20" }, trimmed.Select(r => r.RecordingId + " " + Minutes(r.StartTime) + "-" + Minutes(r.StopTime)));
        }

        /// <summary>
        /// Schedules over the whole day of Eight, so no clip is cut by the search interval; each
        /// call uses a new random camera id.
        /// </summary>
        private ScheduledRecordingClips Schedule(params Recording[] recordings)
        {
            return container.Resolve<IRecordingScheduler>().ScheduleRecordings(new CameraId(Guid.NewGuid()), recordings,
                new DateTimeInterval(Eight.Date, Eight.Date.AddDays(1)));
        }

        /// <summary>
        /// Start and stop are doubles in minutes so fractions such as 20.05 can be placed; disk,
        /// status and the final flag are the same for every recording.
        /// </summary>
        private static Recording Recording(string id, int width, int height, float frameRate, double startMinute, double stopMinute, RecordingCategory category)
        {
            return new Recording(id, "SD_DISK", width, height, frameRate, Eight.AddMinutes(startMinute), Eight.AddMinutes(stopMinute), category, RecordingStatus.Ok, false);
        }

        private static IEnumerable<string> Describe(IEnumerable<RecordingClip> clips)
        {
            // ToList materialises the descriptions so each assertion compares a finished list.
            return clips.Select(clip => clip.RecordingId + " " + Minutes(clip.ClipStartTime) + "-" + Minutes(clip.ClipStopTime)).ToList();
        }

        private static string Minutes(DateTime time)
        {
            // Rounding to two decimals removes the tick-level error of AddMinutes with fractions,
            // so 20.05 prints as "20.05"; the invariant culture keeps a dot as the decimal
            // separator on any machine.
            return Math.Round((time - Eight).TotalMinutes, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
