/*
 * Holds the inputs for adding or editing one weekly schedule: a camera, the schedules the user can
 * select from, and optionally the schedule being edited. The constructor sets all three values,
 * and the private setters keep them from being reassigned from outside the class.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.Schedules.Private;

namespace CameraCompanion.Recordings.Schedules
{
    /// <summary>
    /// Parameters for the dialog that adds or edits a recording schedule.
    /// </summary>
    internal class AddEditScheduleDialogParameters
    {
        public AddEditScheduleDialogParameters(
            Camera camera,
            IEnumerable<SelectableScheduleViewModel> schedules,
            WeeklySchedule scheduleToUpdate = null)
        {
            // Only camera and schedules are passed to Parameter.RequiresNotNull; scheduleToUpdate
            // is optional.
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(schedules, nameof(schedules));

            Camera = camera;
            Schedules = schedules;
            ScheduleToUpdate = scheduleToUpdate;
        }

        public Camera Camera { get; private set; }

        public IEnumerable<SelectableScheduleViewModel> Schedules { get; private set; }

        /// <summary>
        /// Null unless the constructor received a schedule to edit.
        /// </summary>
        public WeeklySchedule ScheduleToUpdate { get; private set; }
    }
}
