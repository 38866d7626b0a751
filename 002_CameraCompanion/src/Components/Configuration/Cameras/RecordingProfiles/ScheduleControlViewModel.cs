namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.Vapix;

    using CameraCompanion.Properties;

    using Services.Components.Cameras;
    using Services.Components.RecordSchedule;

    /// <summary>
    /// A view model for <see cref="ScheduleControl"/>.
    /// </summary>
    public class ScheduleControlViewModel : ViewModelBase, IScheduleControlViewModel
    {
        /// <summary>
        /// The camera that the parent view is concerned with.
        /// </summary>
        private readonly Camera camera;

        /// <summary>
        /// The schedule service.
        /// </summary>
        private readonly IRecordScheduleService scheduleService;

        /// <summary>
        /// The view service.
        /// </summary>
        private readonly IViewService viewService;

        /// <summary>
        /// The provider for the add/edit schedule dialog view model.
        /// </summary>
        private readonly Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditScheduleDialogViewModelProvider;

        /// <summary>
        /// Some added schedules may be active even though the properties view does not see them.
        /// Make sure that these IDs are not deleted by accident.
        /// </summary>
        private readonly IEnumerable<string> additionalActiveScheduleIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="ScheduleControlViewModel"/> class.
        /// </summary>
        /// <param name="parameters">
        /// The view parameters.
        /// </param>
        /// <param name="scheduleService">
        /// The schedule service.
        /// </param>
        /// <param name="viewService">
        /// The view service.
        /// </param>
        /// <param name="addEditDialogProvider">
        /// The provider for the add/edit dialog view model.
        /// </param>
        public ScheduleControlViewModel(
            ScheduleControlParameters parameters,
            IRecordScheduleService scheduleService,
            IViewService viewService,
            Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditDialogProvider)
        {
            // Only the parameters are checked for null; the service, view service and dialog
            // provider are stored as given.
            Parameter.RequiresNotNull(parameters);

            this.scheduleService = scheduleService;
            this.viewService = viewService;
            this.addEditScheduleDialogViewModelProvider = addEditDialogProvider;

            this.ScheduleEdits = new List<ScheduleEdit>();

            // Adding needs only the Schedules option checked, while Edit and Delete also need a
            // selected schedule.
            this.AddNewScheduleCommand = new RelayCommandAsync(this.AddNewScheduleAsync, () => this.IsSchedulesChecked);
            this.DeleteScheduleCommand = new RelayCommandAsync(this.DeleteSelectedScheduleAsync, this.CanDeleteSelectedSchedule);
            this.EditScheduleCommand = new RelayCommandAsync(this.EditSelectedScheduleAsync, this.CanEditSelectedSchedule);

            this.camera = parameters.Camera;
            // The collection must exist before SetSchedules, which adds to it.
            this.Schedules = new System.Collections.ObjectModel.ObservableCollection<SelectableScheduleViewModel>();
            this.SetSchedules(parameters.Schedules, parameters.ActiveScheduleIds);
            // This is read only when deciding whether a delete is allowed, so it can be assigned
            // after SetSchedules.
            this.additionalActiveScheduleIds = parameters.AdditionalActiveScheduleIds;
        }

        #region IScheduleControlViewModel

        /// <inheritdoc />
        public ICommand AddNewScheduleCommand { get; private set; }

        /// <inheritdoc />
        public ICommand DeleteScheduleCommand { get; private set; }

        /// <inheritdoc />
        public ICommand EditScheduleCommand { get; private set; }

        /// <inheritdoc />
        public bool IsAlwaysOnChecked
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public bool IsSchedulesChecked
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <inheritdoc />
        public bool IsSchedulesUpdated { get; private set; }

        /// <inheritdoc />
        public System.Collections.ObjectModel.ObservableCollection<SelectableScheduleViewModel> Schedules { get; private set; }

        /// <inheritdoc />
        public IList<ScheduleEdit> ScheduleEdits { get; private set; }

        /// <inheritdoc />
        public SelectableScheduleViewModel SelectedSchedule
        {
            get
            {
                return this.Get<SelectableScheduleViewModel>();
            }

            set
            {
                this.Set(value);
            }
        }

        #endregion

        /// <summary>
        /// Determines whether schedule edit is allowed.
        /// </summary>
        /// <returns>
        /// <c>true</c> if schedule edit is allowed; otherwise, <c>false</c>.
        /// </returns>
        internal bool CanEditSelectedSchedule()
        {
            // Same rule as CanDeleteSelectedSchedule; change both together if either changes.
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        /// <summary>
        /// Determines whether selected schedule deletion is allowed.
        /// </summary>
        /// <returns>
        /// <c>true</c> if deletion is allowed; otherwise,<c>false</c>.
        /// </returns>
        internal bool CanDeleteSelectedSchedule()
        {
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        /// <summary>
        /// Load the schedules the camera has from response.
        /// </summary>
        /// <param name="weeklySchedules">
        /// The weekly schedules.
        /// </param>
        /// <param name="activeScheduleIds">
        /// The active schedule Ids.
        /// </param>
        private void SetSchedules(IEnumerable<WeeklySchedule> weeklySchedules, IEnumerable<string> activeScheduleIds)
        {
            // With no schedules on the camera the view falls back to Always On, and any active IDs
            // are ignored.
            if (!weeklySchedules.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            foreach (var schedule in weeklySchedules)
            {
                this.Schedules.Add(new SelectableScheduleViewModel(schedule));
            }

            // Schedules are still listed here, but with none active the view stays on Always On.
            if (!activeScheduleIds.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            this.IsSchedulesChecked = true;
            // IDs that match no listed schedule are skipped, and a repeated ID only sets the same
            // flag twice.
            foreach (var schedule in activeScheduleIds.Select(scheduleId => this.Schedules.FirstOrDefault(s => s.Id == scheduleId)).Where(schedule => schedule != null))
            {
                schedule.IsActive = true;
            }
        }

        /// <summary>
        /// Handles the <see cref="AddNewScheduleCommand"/> event.
        /// </summary>
        /// <returns>
        /// A task that represents the work being done.
        /// </returns>
        private async Task AddNewScheduleAsync()
        {
            Log.Info("ControlEvent - add new schedule");

            // Show the AddEditScheduleDialogViewModel
            var dialogVM = this.addEditScheduleDialogViewModelProvider(new AddEditScheduleDialogParameters(this.camera, this.Schedules, null));
            // ShowDialog returns a nullable bool, so a cancelled or closed dialog (false or null)
            // leaves the list untouched.
            if (this.viewService.ShowDialog<AddEditScheduleDialog>(this, dialogVM) == true)
            {
                // Passing the new ID makes the added schedule both selected and active after the
                // refresh.
                await this.RefreshScheduleListAsync(dialogVM.NewSchedule.Id).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Handles the <see cref="DeleteScheduleCommand"/> event.
        /// </summary>
        /// <returns>
        /// A task that represents the work being done.
        /// </returns>
        private async Task DeleteSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - delete selected schedule");
            // This check runs before the confirmation, so the user is never asked to confirm a
            // delete that will be refused.
            if (this.OkToDeleteSelectedSchedule() == false)
            {
                this.viewService.ShowMessageBox(this, Resources.DeleteSchedule_NotAllowed, Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            var confirmation = string.Format(CultureInfo.CurrentUICulture, Resources.DeleteSchedule_Confirmation, this.SelectedSchedule.Name);
            var reply = this.viewService.ShowMessageBox(this, confirmation, Resources.DeleteSchedule_Title, MessageBoxButton.YesNo, MessageBoxImage.Asterisk);
            if (reply != MessageBoxResult.Yes)
            {
                return;
            }

            await this.RemoveSelectedScheduleAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Removes the selected schedule from the camera.
        /// </summary>
        /// <returns>
        /// A task that represents the work being done.
        /// </returns>
        private async Task RemoveSelectedScheduleAsync()
        {
            try
            {
                // Only a failure here reaches the catch below, because RefreshScheduleListAsync
                // handles its own VapixException. SelectedSchedule is therefore still set when the
                // catch reads it.
                await
                    this.scheduleService
                        .RemoveRecordScheduleAsync(this.camera.Address, this.camera.Port, this.camera.Credentials, this.SelectedSchedule.Id);
                await this.RefreshScheduleListAsync().ConfigureAwait(false);
            }
            catch (VapixException)
            {
                // Only VapixException is handled; any other exception propagates to the caller.
                Log.Warn("Failed to remove schedule {0}", this.SelectedSchedule.Name);
                var message = string.Format(CultureInfo.CurrentCulture, Resources.Schedule_DeleteError, this.SelectedSchedule.Name);
                this.viewService.ShowMessageBox(this, message, Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Determines if OK to delete the selected schedule.
        /// Return true if the schedule is not in use.
        /// </summary>
        /// <returns>
        /// <c>true</c> if allowed; otherwise, <c>false</c>.
        /// </returns>
        private bool OkToDeleteSelectedSchedule()
        {
            // The schedule cannot be active
            // Some schedules could be active even though the properties control does not see it
            if (this.SelectedSchedule.IsActive || this.additionalActiveScheduleIds.Contains(this.SelectedSchedule.Id))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Handles the <see cref="EditScheduleCommand"/> event.
        /// </summary>
        /// <returns>
        /// A task that represents the work being done.
        /// </returns>
        private async Task EditSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - edit selected schedule");

            var dialogVM = this.addEditScheduleDialogViewModelProvider(new AddEditScheduleDialogParameters(this.camera, this.Schedules, this.SelectedSchedule.Schedule));
            if (this.viewService.ShowDialog<AddEditScheduleDialog>(this, dialogVM) == true)
            {
                // An edit can give the schedule a new ID, so the old-to-new pair is recorded with
                // a UTC timestamp. This must be read before the refresh, which replaces
                // SelectedSchedule.
                this.ScheduleEdits.Add(new ScheduleEdit
                {
                    OldId = this.SelectedSchedule.Id,
                    NewId = dialogVM.NewSchedule.Id,
                    EditTimestamp = DateTime.UtcNow,
                });
                // Only an active schedule carries its active state over to the new ID. An empty
                // string adds no ID to the active set.
                var scheduleId = this.SelectedSchedule.IsActive ? dialogVM.NewSchedule.Id : string.Empty;
                await this.RefreshScheduleListAsync(scheduleId).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Refreshes the list of schedules taken from the camera.
        /// </summary>
        /// <param name="selectScheduleId">
        /// The schedule ID of the schedule that should be selected, if any. The default is <c>null</c>.
        /// </param>
        /// <returns>
        /// A task that represents the work being done.
        /// </returns>
        private async Task RefreshScheduleListAsync(string selectScheduleId = null)
        {
            // This is set before the call, so it stays true even if listing fails.
            this.IsSchedulesUpdated = true;
            try
            {
                var result = await this.scheduleService.ListRecordSchedulesAsync(this.camera.Address, this.camera.Port, this.camera.Credentials);
                this.HandleListSchedulesResponse(result, selectScheduleId);
            }
            catch (VapixException)
            {
               // On failure the current list, active flags and selection are kept as they were.
               Log.Warn("Failed to list schedules for camera {0}", this.camera.Name);
            }
        }

        /// <summary>
        /// Handles the result of a <see cref="IRecordScheduleService.ListRecordSchedulesAsync"/> call.
        /// </summary>
        /// <param name="result">
        /// The result.
        /// </param>
        /// <param name="selectScheduleId">
        /// The ID of the selected schedule; or <c>null</c> if there is no selected schedule.
        /// </param>
        private void HandleListSchedulesResponse(IEnumerable<WeeklySchedule> result, string selectScheduleId)
        {
            // Record the Ids of the active schedules
            var activeScheduleIds = this.Schedules.Where(s => s.IsActive).Select(s => s.Id).ToList();

            // If there is a schedule that ought to become selected then add its ID to active schedule Ids.
            // This prevents the visible shift between active and selected.
            if (!string.IsNullOrWhiteSpace(selectScheduleId))
            {
                // For example, if A is active and B is to be selected, the active set becomes {A,
                // B}. Adding an ID that is already present has no extra effect.
                activeScheduleIds.Add(selectScheduleId);
            }

            // Update the schedule list
            this.Schedules.Clear();
            // The active IDs were captured before Clear, so they survive the rebuild. A schedule
            // the camera no longer returns drops out along with its active flag.
            foreach (var schedule in result)
            {
                // Flags are matched by ID only, so an edited schedule with a new ID stays active
                // only if that new ID was added above.
                var viewModel = new SelectableScheduleViewModel(schedule) { IsActive = activeScheduleIds.Contains(schedule.Id) };
                this.Schedules.Add(viewModel);
            }

            // A null or unmatched ID leaves nothing selected, which also disables Edit and Delete.
            this.SelectedSchedule = this.Schedules.FirstOrDefault(schedule => schedule.Id == selectScheduleId);
        }
    }
}
