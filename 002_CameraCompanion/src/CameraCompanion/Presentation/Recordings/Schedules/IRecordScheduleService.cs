/*
 * Lists, adds and removes weekly record schedules on a device; adding returns a string id, which
 * is what the remove call takes. A further call gathers the active schedule ids of the camera's
 * other video sources.
 */
namespace CameraCompanion.Recordings.Schedules
{
    using Telvonex.Vapix;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;

    public interface IRecordScheduleService
    {
        Task<IList<WeeklySchedule>> ListRecordSchedulesAsync(VapixDevice device, CancellationToken ct);

        Task<string> AddRecordScheduleAsync(VapixDevice device, WeeklySchedule schedule);

        Task RemoveRecordScheduleAsync(VapixDevice device, string scheduleId);

        Task<IEnumerable<string>> GetOtherVideoSourcesActiveScheduleIdsAsync(VapixCamera camera, CancellationToken ct);
    }
}
