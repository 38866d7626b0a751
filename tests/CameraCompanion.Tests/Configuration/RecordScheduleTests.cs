using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CameraCompanion.Recordings.Schedules;
using CameraCompanion.Tests.Devices;
using DeviceStandIn;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using Telvonex.Vapix.ActionRules.Schedules;
using Xunit;

namespace CameraCompanion.Tests.Configuration
{
    /// <summary>
    /// The recording schedules of a camera (the record schedule service under the schedule page, whose view model takes the
    /// view service and so cannot load here), kept by the stand-in camera as action rule schedules.
    /// </summary>
    public class RecordScheduleTests
    {
        [Fact]
        public async Task AScheduleIsAddedToTheCameraAndRemoved()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var schedules = program.Resolve<IRecordScheduleService>();
                // Read-only list of days; the listing may return them in another order, so the
                // assertion sorts them before comparing.
                var days = Array.AsReadOnly(new[] { DayOfWeek.Monday, DayOfWeek.Friday });

                // 17.5 hours gives an end time of 17:30; the returned id is what the listing and
                // the removal use.
                var id = await schedules.AddRecordScheduleAsync(device, new WeeklySchedule("Office hours", TimeSpan.FromHours(8), TimeSpan.FromHours(17.5), days));

                // Single also asserts that this is the only schedule listed.
                var listed = (await schedules.ListRecordSchedulesAsync(device, CancellationToken.None)).Single();
                Assert.Equal(id, listed.Id);
                Assert.Equal("Office hours", listed.Name);
                Assert.Equal(TimeSpan.FromHours(8), listed.StartTime);
                Assert.Equal(TimeSpan.FromHours(17.5), listed.EndTime);
                // Mapping Sunday (0) to 7 sorts Monday first and Sunday last, so the listed days
                // become Monday, Friday, as they were given.
                Assert.Equal(days, listed.Days.OrderBy(day => day == DayOfWeek.Sunday ? 7 : (int)day));

                await schedules.RemoveRecordScheduleAsync(device, id);

                // After removal the camera lists no record schedule at all.
                Assert.Empty(await schedules.ListRecordSchedulesAsync(device, CancellationToken.None));
            }
        }

        [Fact]
        public async Task SchedulesWithNoNameOrNoReadableWeeklyDefinitionAreHidden()
        {
            using (var network = StandInNetwork.Start())
            using (var program = new StandInProgram(network))
            {
                var camera = network.Cameras[0];
                var device = new VapixDevice(camera.Address, camera.Port, camera.AdminCredentials);
                var client = program.Resolve<IActionRuleClient>();
                var schedules = program.Resolve<IRecordScheduleService>();
                // Added through the service so the camera holds a definition in the service's own
                // format, which the next steps reuse as a template.
                await schedules.AddRecordScheduleAsync(device, new WeeklySchedule("Nights", TimeSpan.FromHours(0), TimeSpan.FromHours(6), Array.AsReadOnly(new[] { DayOfWeek.Sunday })));
                // Single holds because this schedule is the only one on the camera at this point.
                var definition = (await client.ListSchedulesAsync(device, CancellationToken.None)).Single().ScheduleDefinition;

                // A definition the service can read, but with an empty name.
                await client.AddScheduleAsync(device, new Schedule(null, "", definition), CancellationToken.None);
                // Named, but the definition is plain text rather than a calendar rule.
                await client.AddScheduleAsync(device, new Schedule(null, "Not weekly", "no calendar"), CancellationToken.None);
                // Rules this program does not read: an ordinal weekday and an unknown frequency.
                await client.AddScheduleAsync(device, new Schedule(null, "First Sunday", definition.Replace("BYDAY=SU", "BYDAY=1SU")), CancellationToken.None);
                // Each Replace changes only the matched part of the template and leaves the rest
                // of the definition as the service wrote it.
                await client.AddScheduleAsync(device, new Schedule(null, "Fortnightly", definition.Replace("FREQ=WEEKLY", "FREQ=FORTNIGHTLY")), CancellationToken.None);

                // The client sees all five schedules, so the hiding happens in the service's
                // listing and not on the camera.
                Assert.Equal(5, (await client.ListSchedulesAsync(device, CancellationToken.None)).Count);
                // Of the five schedules, only the one the service added itself is listed.
                Assert.Equal("Nights", (await schedules.ListRecordSchedulesAsync(device, CancellationToken.None)).Single().Name);
            }
        }
    }
}
