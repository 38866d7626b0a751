/*
 * Validation rule that ignores the value passed in and instead checks a supplied time-span
 * delegate, failing when the span is zero or negative.
 */
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm.Validation;
using CameraCompanion.Properties;
using System;
using System.Diagnostics.CodeAnalysis;

namespace CameraCompanion.Recordings.Schedules.Private
{
    [ExcludeFromCodeCoverage]
    internal class TimeDifferenceValidator : IValidationRule
    {
        private readonly Func<TimeSpan> timeDifference;

        public TimeDifferenceValidator(Func<TimeSpan> timeDifference)
        {
            timeDifference.RequiresNotNull("timeDifference");

            this.timeDifference = timeDifference;
        }

        /// <summary>
        /// Stays null until a validation fails; a later passing call does not reset it.
        /// </summary>
        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            // The delegate is read on every call, so the current span is checked; for example,
            // equal start and end give zero ticks and fail.
            if (this.timeDifference().Ticks <= 0)
            {
                this.ErrorMessage = Resources.AddSchedule_StartTimeMustOccurBeforeEndTime;
                return false;
            }

            return true;
        }
    }
}
