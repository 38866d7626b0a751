/*
 * Validation rule that ignores the value it is given and checks a time span computed on demand,
 * failing with the start-before-end message when the span is zero or negative.
 */
using System;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    public class TimeDifferenceValidator : IValidationRule
    {
        private readonly Func<TimeSpan> timeDifference;

        public TimeDifferenceValidator(Func<TimeSpan> timeDifference)
        {
            Parameter.RequiresNotNull(timeDifference);

            this.timeDifference = timeDifference;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // The delegate runs on each call, so the check sees current values; ErrorMessage is
            // not cleared on success.
            var timeDiff = timeDifference().Ticks;
            if (timeDiff <= 0)
            {
                ErrorMessage = Resources.AddSchedule_StartTimeMustOccurBeforeEndTime;
                return false;
            }
            return true;
        }
    }
}
