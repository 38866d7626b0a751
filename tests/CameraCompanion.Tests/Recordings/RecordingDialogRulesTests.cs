using System;
using System.Linq;
using Autofac;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Schedules.Private;
using Xunit;

namespace CameraCompanion.Tests.Recordings
{
    /// <summary>
    /// The rules of the recording schedule dialog. Its view model takes the help service, whose launcher holds a WPF
    /// window that the test host cannot load: its rules are made here as the view model makes them, and the weekday names
    /// come from the container as the dialog receives them.
    /// </summary>
    public sealed class RecordingDialogRulesTests
    {
        [Fact]
        public void TheScheduleDialogTakesANameAndTimesThatEndAfterTheyStart()
        {
            var name = new ScheduleNameValidator();
            Assert.True(name.Validate("Office hours"));
            // A name made only of whitespace is refused.
            Assert.False(name.Validate(" "));

            var time = new DateTimeValidator();
            Assert.True(time.Validate("17:30"));
            Assert.False(time.Validate("half past five"));
            Assert.Equal(Resources.AddSchedule_InvalidTimeFormat, time.ErrorMessage);

            var start = TimeSpan.FromHours(8);
            var end = TimeSpan.FromHours(17);
            // The difference is read through the function each time Validate runs, so changing end
            // later changes the result. The value passed to Validate is not used for it.
            var order = new TimeDifferenceValidator(() => end - start);
            Assert.True(order.Validate(null));
            // A zero length is refused: the end must come strictly after the start.
            end = start;
            Assert.False(order.Validate(null));
            Assert.Equal(Resources.AddSchedule_StartTimeMustOccurBeforeEndTime, order.ErrorMessage);
        }

        [Fact]
        public void TheScheduleDialogNamesEachWeekdayByItsOwnAbbreviation()
        {
            var builder = new ContainerBuilder();
            builder.RegisterModule(new CameraCompanionModule());
            using (var container = builder.Build())
            {
                var names = container.Resolve<IDayOfWeekNameBuilder>();

                // DayOfWeek runs from Sunday (0) to Saturday (6), so the abbreviations are
                // expected in that order.
                Assert.Equal(
                    new[]
                    {
                        Resources.Weekday_SundayAbbreviation, Resources.Weekday_MondayAbbreviation, Resources.Weekday_TuesdayAbbreviation,
                        Resources.Weekday_WednesdayAbbreviation, Resources.Weekday_ThursdayAbbreviation, Resources.Weekday_FridayAbbreviation,
                        Resources.Weekday_SaturdayAbbreviation
                    },
                    Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().Select(names.MakeWeekdayAbbreviation));
                // 7 lies past Saturday and has no abbreviation.
                Assert.Throws<InvalidOperationException>(() => names.MakeWeekdayAbbreviation((DayOfWeek)7));
            }
        }
    }
}
