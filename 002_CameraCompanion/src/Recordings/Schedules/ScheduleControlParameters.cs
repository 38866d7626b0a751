/*
 * Collects the data needed to show a camera's recording schedules: the available weekly schedules,
 * the ids of the active ones, further active ids, and whether the device has multiple ports or
 * multiple views. The constructor sets all values once, and the private setters keep them from
 * being reassigned outside the class.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Cameras;

namespace CameraCompanion.Recordings.Schedules
{
    internal class ScheduleControlParameters
    {
        public ScheduleControlParameters(
            IEnumerable<WeeklySchedule> schedules,
            IEnumerable<string> activeScheduleIds,
            Camera camera,
            IEnumerable<string> additionalActiveScheduleIds,
            bool isMultiplePortDevice,
            bool isMultipleViewDevice)
        {
            // The two boolean flags are not checked; each of the four object arguments goes
            // through Parameter.RequiresNotNull.
            Parameter.RequiresNotNull(schedules, nameof(schedules));
            Parameter.RequiresNotNull(activeScheduleIds, nameof(activeScheduleIds));
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(additionalActiveScheduleIds, nameof(additionalActiveScheduleIds));
            
            Schedules = schedules;
            ActiveScheduleIds = activeScheduleIds;
            Camera = camera;
            AdditionalActiveScheduleIds = additionalActiveScheduleIds;
            IsMultipleViewDevice = isMultipleViewDevice;
            IsMultiplePortDevice = isMultiplePortDevice;
        }

        public IEnumerable<WeeklySchedule> Schedules { get; private set; }

        public IEnumerable<string> ActiveScheduleIds { get; private set; }

        public Camera Camera { get; private set; }

        /// <summary>
        /// Held apart from ActiveScheduleIds; the class only stores both lists.
        /// </summary>
        public IEnumerable<string> AdditionalActiveScheduleIds { get; private set; }

        public bool IsMultipleViewDevice { get; private set; }

        public bool IsMultiplePortDevice { get; private set; }
    }
}
