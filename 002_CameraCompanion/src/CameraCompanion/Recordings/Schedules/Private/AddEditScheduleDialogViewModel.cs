/*
 * View model for a dialog that adds a weekly recording schedule to a camera or edits an existing
 * one. The constructor builds the seven weekday entries in the current culture's week order. It
 * then fills the name, times and selected days, either from defaults (08:00 to 17:00, all days) or
 * from the schedule being edited, and finally registers validators. Start and end times are held
 * as TimeSpans and can be edited through text fields or sliders; each setter keeps the other view
 * in step and raises change notification for all properties. On OK, a duplicate name must be
 * confirmed, then the save runs behind a progress dialog, and the saved schedule with its
 * service-assigned id is exposed as NewSchedule.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.UI.Mvvm;
using Telvonex.UI.Mvvm.Validation;
using Telvonex.Vapix;
using Common.Help;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Core.Threading;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Progress;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Schedules.Private
{
    internal class AddEditScheduleDialogViewModel : HelpEnabledDialogViewModelBase, IAddEditScheduleDialogViewModel
    {
        private static readonly TimeSpan DefaultStartTime = TimeSpan.FromHours(8);
        private static readonly TimeSpan DefaultEndTime = TimeSpan.FromHours(17);
        private static readonly TimeSpan StartOfDay = TimeSpan.FromHours(0);
        /// <summary>
        /// A whole day is stored as a 24-hour end time rather than midnight, which is the form
        /// SetExistingValues checks for when it recognizes an entire-day schedule.
        /// </summary>
        private static readonly TimeSpan EndOfDay = TimeSpan.FromDays(1);

        private readonly Camera camera;
        private readonly IRecordScheduleService scheduleService;
        private readonly IViewService viewService;
        private readonly IProgressService progressService;
        private readonly IDayOfWeekNameBuilder dayOfWeekNameBuilder;
        private readonly DateTimeValidator dateTimeValidator;
        private readonly WeeklySchedule scheduleToUpdate;
        private readonly IEnumerable<SelectableScheduleViewModel> schedules;
        /// <summary>
        /// startTime and endTime hold the last valid times and are what get saved.
        /// </summary>
        private TimeSpan startTime;
        private TimeSpan endTime;
        /// <summary>
        /// The string fields hold the user's raw text, which may be invalid; while they are null,
        /// the getters show the formatted TimeSpan instead.
        /// </summary>
        private string endTimeString;
        private string startTimeString;

        public AddEditScheduleDialogViewModel(
            AddEditScheduleDialogParameters parameters,
            IHelpService helpService,
            IRecordScheduleService scheduleService,
            IViewService viewService,
            IProgressService progressService,
            IDayOfWeekNameBuilder dayOfWeekNameBuilder)
            : base(HelpId.AddEditScheduleDialog, helpService)
        {
            Parameter.RequiresNotNull(parameters, "parameters");

            this.camera = parameters.Camera;
            this.scheduleToUpdate = parameters.ScheduleToUpdate;
            this.schedules = parameters.Schedules;

            this.scheduleService = scheduleService;
            this.viewService = viewService;
            this.progressService = progressService;
            this.dayOfWeekNameBuilder = dayOfWeekNameBuilder;

            // Weekdays must exist before SetInitialValues runs, because both branches of that
            // method iterate over it.
            this.Weekdays = CreateAndPopulateWeekdays();
            this.SetInitialValues();

            this.dateTimeValidator = new DateTimeValidator();
            this.RegisterValidators();
        }

        public ObservableCollection<WeekdayViewModel> Weekdays { get; private set; }

        public string Title
        {
            get { return this.scheduleToUpdate != null ? Resources.EditSchedule_Title : Resources.AddSchedule_Title; }
        }

        public string Name { get { return this.Get<string>(); } set { this.Set(value); } }

        public bool IsEntireDayChecked { get { return this.Get<bool>(); } set { this.Set(value); } }

        public bool IsSpecifyTimeChecked { get { return this.Get<bool>(); } set { this.Set(value); } }

        public string StartTimeString
        {
            get { return this.startTimeString ?? ToDateTimeString(this.startTime); }
            set
            {
                Log.Debug("StartTime set to {0}", value);
                this.startTimeString = value;
                // Invalid text is kept so the user sees it and validation can flag it, but
                // startTime keeps its last valid value.
                if (this.dateTimeValidator.Validate(value))
                {
                    this.startTime = ParseTimeString(value);
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        public string EndTimeString
        {
            get { return this.endTimeString ?? ToDateTimeString(this.endTime); }
            set
            {
                Log.Debug("EndTime set to {0}", value);

                this.endTimeString = value;
                if (this.dateTimeValidator.Validate(value))
                {
                    var endTime = ParseTimeString(value);
                    // An end of "0:00" parses to zero ticks and is turned into 24 hours, so a
                    // range ending at midnight ends at the end of the day; for example, "22:00" to
                    // "0:00" gives 2 hours instead of minus 22.
                    if (endTime.Ticks == 0)
                    {
                        endTime = endTime.Add(TimeSpan.FromDays(1));
                    }

                    this.endTime = endTime;
                }

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// The slider value is minutes from midnight, so 510 means 8:30; moving the slider replaces
        /// any typed text with the formatted time.
        /// </summary>
        public double StartTimeSliderValue
        {
            get { return this.startTime.TotalMinutes; }
            set
            {
                this.startTime = TimeSpan.FromMinutes(value);
                this.startTimeString = ToDateTimeString(this.startTime);

                this.NotifyAllPropertiesChanged();
            }
        }

        public double EndTimeSliderValue
        {
            get { return this.endTime.TotalMinutes; }
            set
            {
                this.endTime = TimeSpan.FromMinutes(value);
                this.endTimeString = ToDateTimeString(this.endTime);

                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Stays null until AddScheduleAsync has completed on the camera.
        /// </summary>
        public WeeklySchedule NewSchedule { get; private set; }

        protected override bool OnValidate()
        {
            // An empty day selection is reported in a message box and stops validation before the
            // base rules run.
            if (!this.Weekdays.Any(day => day.IsSelected))
            {
                this.viewService.ShowMessageBox(
                    this,
                    Resources.AddSchedule_NoDaySelected,
                    this.Title,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return false;
            }

            return base.OnValidate();
        }

        protected override bool OnOk()
        {
            // If the name is already used, the user must confirm with OK; Cancel returns false
            // without saving anything.
            if (this.CheckExistingScheduleName())
            {
                var overwrite = this.viewService.ShowMessageBox(
                    this,
                    Resources.AddSchedule_NameAlreadyExists.FormatUI(this.Name),
                    this.Title,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Information);

                if (overwrite != MessageBoxResult.OK)
                {
                    return false;
                }
            }

            // AddOrUpdateScheduleAsync is called while the arguments are built, so the save starts
            // before the progress dialog appears; the selector passes its bool result through
            // unchanged.
            var addScheduleTask = this.progressService.ShowProgressDialogAsync(
                this,
                this.AddOrUpdateScheduleAsync(),
                this.Title,
                Resources.Schedule_SavingSchedule,
                Resources.Schedule_SaveScheduleFailed,
                result => result);

            // Blocks until the save finishes and returns whether it succeeded.
            return addScheduleTask.Result;
        }

        private bool CheckExistingScheduleName()
        {
            if (this.scheduleToUpdate == null)
            {
                // Names are compared with culture-sensitive rules, so two names count as the same
                // when the current culture treats them as equal.
                return this.schedules.Any(schedule => string.Compare(schedule.Name, this.Name, StringComparison.CurrentCulture) == 0);
            }

            // When editing, the schedule's own entry is excluded by Id, so keeping its current
            // name does not trigger the prompt.
            return this.schedules
                .Where(schedule => schedule.Id != this.scheduleToUpdate.Id)
                .Any(schedule => string.Compare(schedule.Name, this.Name, StringComparison.CurrentCulture) == 0);
        }

        private void SetInitialValues()
        {
            if (this.scheduleToUpdate == null)
            {
                this.SetNewValues();
            }
            else
            {
                this.SetExistingValues();    
            }

            this.NotifyAllPropertiesChanged();
        }

        private void SetNewValues()
        {
            this.IsSpecifyTimeChecked = true;
            this.Name = Resources.AddSchedule_NewSchedule;
            this.startTime = DefaultStartTime;
            this.endTime = DefaultEndTime;

            foreach (var weekday in this.Weekdays)
            {
                weekday.IsSelected = true;
            }
        }

        private void SetExistingValues()
        {
            // An existing schedule counts as entire-day when it starts at midnight and its end
            // time has a day component of 1, as EndOfDay produces.
            if ((this.scheduleToUpdate.StartTime.Ticks == 0) &&
                (this.scheduleToUpdate.EndTime.Days == 1))
            {
                this.IsEntireDayChecked = true;
            }
            else
            {
                this.IsSpecifyTimeChecked = true;
            }

            this.Name = this.scheduleToUpdate.Name;
            this.startTime = this.scheduleToUpdate.StartTime;
            this.endTime = this.scheduleToUpdate.EndTime;

            foreach (var weekday in this.Weekdays)
            {
                weekday.IsSelected = this.scheduleToUpdate.Days.Contains(weekday.Day);
            }
        }

        private ObservableCollection<WeekdayViewModel> CreateAndPopulateWeekdays()
        {
            var weekdays = new ObservableCollection<WeekdayViewModel>();
            var firstDay = CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek;

            for (var i = 0; i < 7; i++)
            {
                // The days wrap around from the culture's first day; with Monday (1) first, i = 6
                // gives (1 + 6) % 7 = 0, Sunday, so the list runs Monday to Sunday.
                var day = (DayOfWeek)(((int)firstDay + i) % 7);
                weekdays.Add(new WeekdayViewModel(day, this.dayOfWeekNameBuilder.MakeWeekdayAbbreviation(day), false));
            }

            return weekdays;
        }

        private void RegisterValidators()
        {
            // The delegate lets the validator read the current difference each time it runs,
            // instead of a value fixed at registration.
            var timeDifferenceValidator = new TimeDifferenceValidator(this.GetTimeDifference);

            this.RegisterValidators(() => this.Name, new ScheduleNameValidator());
            this.RegisterValidators(() => this.StartTimeString, this.dateTimeValidator);
            this.RegisterValidators(() => this.EndTimeString, this.dateTimeValidator);
            // Add time difference validation when validating start and end date times
            this.RegisterValidators(() => this.StartTimeString, timeDifferenceValidator);
            this.RegisterValidators(() => this.EndTimeString, timeDifferenceValidator);
        }

        private TimeSpan GetTimeDifference()
        {
            if (!this.dateTimeValidator.Validate(this.EndTimeString) ||
                !this.dateTimeValidator.Validate(this.StartTimeString))
            {
                // If either text fails the format check, a positive one-tick difference is
                // returned instead of a difference computed from stale stored times.
                return TimeSpan.FromTicks(1);
            }

            return this.endTime.Subtract(this.startTime);
        }

        private async Task<bool> AddOrUpdateScheduleAsync()
        {
            // Entire-day mode overrides whatever the sliders or text fields hold with midnight to
            // 24 hours.
            if (this.IsEntireDayChecked)
            {
                this.startTime = StartOfDay;
                this.endTime = EndOfDay;
            }

            try
            {
                // If there is a schedule to update, remove it first
                if (this.scheduleToUpdate != null)
                {
                    await this.RemoveScheduleAsync();
                }

                await this.AddScheduleAsync();
            }
            catch (VapixException ex)
            {
                Log.Warn("Failed to add or update schedule, {0}", ex);
                return false;
            }

            return true;
        }

        private static TimeSpan ParseTimeString(string dateTimeStr)
        {
            // With NoCurrentDateDefault the date part is 1 January 0001 and only TimeOfDay is
            // kept, so "17:30" gives 17:30:00.
            return DateTime.Parse(dateTimeStr, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault).TimeOfDay;
        }

        private async Task RemoveScheduleAsync()
        {
            Log.Info("Removing schedule {0} on camera {1}", this.scheduleToUpdate.Id, this.camera);
            await this.scheduleService.RemoveRecordScheduleAsync(this.camera.ToVapixDevice(), this.scheduleToUpdate.Id);
        }

        private async Task AddScheduleAsync()
        {
            // An edit reuses the existing schedule's id; a new schedule passes null.
            var id = this.scheduleToUpdate != null ? this.scheduleToUpdate.Id : null;
            Log.Info("Adding schedule with id {0} start time {1} and end time {2} on camera {3}", id, this.StartTimeString, this.EndTimeString, this.camera);
            var days = this.Weekdays.Where(day => day.IsSelected).Select(day => day.Day).ToList();

            var schedule = new WeeklySchedule(this.Name, this.startTime, this.endTime, new ReadOnlyCollection<DayOfWeek>(days), id);
            var scheduleId = await this.scheduleService.AddRecordScheduleAsync(this.camera.ToVapixDevice(), schedule);

            // NewSchedule carries the id returned by the service, which the id passed in does not
            // determine.
            this.NewSchedule = new WeeklySchedule(schedule.Name, schedule.StartTime, schedule.EndTime, schedule.Days, scheduleId);
        }

        private static string ToDateTimeString(TimeSpan timeSpan)
        {
            // The TimeSpan is added to DateTime.MinValue so it can be formatted with the culture's
            // short time pattern; 17:00 shows as "17:00" or "5:00 PM", and 24 hours rolls over to
            // the next day and shows as midnight.
            var date = DateTime.MinValue;
            date = date.Add(timeSpan);
            return date.ToString(DateTimeFormatInfo.CurrentInfo.ShortTimePattern, CultureInfo.CurrentCulture);
        }
    }
}
