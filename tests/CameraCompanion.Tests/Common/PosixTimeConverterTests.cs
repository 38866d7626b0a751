/*
 * PosixTimeConverter turns a .NET time zone into a POSIX TZ string for a given date and names both
 * the standard and the summer part ACC, whatever names the zone has.
 */
using System;
using Common.System;
using Xunit;

namespace CameraCompanion.Tests.Common
{
    public class PosixTimeConverterTests
    {
        [Fact]
        public void TimeZoneWithDaylightSavingGivesOffsetsAndTransitionRules()
        {
            var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(
                new DateTime(2000, 1, 1),
                new DateTime(2100, 1, 1),
                TimeSpan.FromHours(1),
                TimeZoneInfo.TransitionTime.CreateFloatingDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 5, DayOfWeek.Sunday),
                TimeZoneInfo.TransitionTime.CreateFixedDateRule(new DateTime(1, 1, 1, 3, 0, 0), 10, 27));
            var zone = TimeZoneInfo.CreateCustomTimeZone("Test", TimeSpan.FromHours(1), "Test", "Test", "Test DST", new[] { rule });

            var posix = new PosixTimeConverter().CreatePosixString(zone, new DateTime(2026, 6, 1));

            // POSIX writes offsets with the opposite sign, so UTC+1 becomes -01:00:00 and summer
            // UTC+2 becomes -02:00:00. M3.5.0 is the last Sunday of March, and 27 October is day
            // 300 of 2026, written zero-based as 299.
            Assert.Equal("ACC-01:00:00ACC-02:00:00,M3.5.0/02:00:00,299/03:00:00", posix);
            Assert.True(new PosixTimeConverter().HasCorrectId(posix));
        }

        [Fact]
        public void TimeZoneWithoutDaylightSavingGivesOnlyItsOffset()
        {
            var zone = TimeZoneInfo.CreateCustomTimeZone("Test", TimeSpan.FromHours(-5), "Test", "Test");

            // With no adjustment rule only the offset follows, and UTC-5 is written as 05:00:00;
            // HasCorrectId rejects a plain UTC0 while it accepts the converter's own string above.
            Assert.Equal("ACC05:00:00ACC", new PosixTimeConverter().CreatePosixString(zone, new DateTime(2026, 6, 1)));
            Assert.False(new PosixTimeConverter().HasCorrectId("UTC0"));
        }
    }
}
