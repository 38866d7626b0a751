/*
 * Drives the recording-schedule part of a camera's settings: it shows the camera's weekly
 * schedules, tracks which ones are active, and lets the user add, edit or delete them through
 * dialogs. The constructor seeds the list from its parameters. After that, the initial load and
 * every add, edit or delete re-read the list from IRecordScheduleService through
 * RefreshScheduleListAsync, which rebuilds Schedules and carries the active flags over. Schedules
 * and SelectedSchedule are the shared state the commands act on. Each edit is recorded in
 * ScheduleEdits as an old-to-new id pair for callers to read.
 */
namespace CameraCompanion.Recordings.Schedules.Private
{
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using Telvonex.Vapix;
    using CameraCompanion.Cameras;
    using CameraCompanion.Components.Progress;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    internal class ScheduleControlViewModel : ViewModelBase, IScheduleControlViewModel
    {
        private readonly Camera camera;
        private readonly IRecordScheduleService scheduleService;
        private readonly IViewService viewService;
        private readonly Components.Progress.IProgressService progressService;

        private readonly bool isMultipleViewDevice;
        private readonly bool isMultiplePortDevice;
        private readonly Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditScheduleDialogViewModelProvider;
        /// <summary>
        /// Schedule ids counted as in use elsewhere, in addition to those the service reports; a
        /// schedule listed here cannot be deleted.
        /// </summary>
        private readonly IEnumerable<string> additionalActiveScheduleIds;

        public ScheduleControlViewModel(
            ScheduleControlParameters parameters,
            IRecordScheduleService scheduleService,
            IViewService viewService,
            Components.Progress.IProgressService progressService,
            Func<AddEditScheduleDialogParameters, IAddEditScheduleDialogViewModel> addEditDialogProvider)
        {
            parameters.RequiresNotNull(nameof(parameters));
            this.scheduleService = scheduleService;
            this.viewService = viewService;
            this.addEditScheduleDialogViewModelProvider = addEditDialogProvider;
            this.progressService = progressService;
            this.ScheduleEdits = new List<ScheduleEdit>();

            // Add is enabled only in schedules mode, while edit and delete also need a selection;
            // the predicates read the live properties each time they are evaluated.
            this.AddNewScheduleCommand = new RelayCommandAsync(this.AddNewScheduleAsync, () => this.IsSchedulesChecked);
            this.DeleteScheduleCommand = new RelayCommandAsync(this.DeleteSelectedScheduleAsync, this.CanDeleteSelectedSchedule);
            this.EditScheduleCommand = new RelayCommandAsync(this.EditSelectedScheduleAsync, this.CanEditSelectedSchedule);

            this.camera = parameters.Camera;
            // Schedules must exist before SetSchedules runs, because SetSchedules adds to it.
            this.Schedules = new ObservableCollection<SelectableScheduleViewModel>();
            this.SetSchedules(parameters.Schedules, parameters.ActiveScheduleIds);
            this.additionalActiveScheduleIds = parameters.AdditionalActiveScheduleIds;
            this.isMultipleViewDevice = parameters.IsMultipleViewDevice;
            this.isMultiplePortDevice = parameters.IsMultiplePortDevice;
        }

        public ICommand AddNewScheduleCommand { get; private set; }

        public ICommand DeleteScheduleCommand { get; private set; }

        public ICommand EditScheduleCommand { get; private set; }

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

        /// <summary>
        /// Set to true when any refresh starts, including the one on load, and never reset in this
        /// class.
        /// </summary>
        public bool IsSchedulesUpdated { get; private set; }

        public ObservableCollection<SelectableScheduleViewModel> Schedules { get; private set; }

        public IList<ScheduleEdit> ScheduleEdits { get; private set; }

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

        public override async Task OnLoadedAsync()
        {
            await this.RefreshScheduleListAsync().ConfigureAwait(false);
        }

        internal bool CanEditSelectedSchedule()
        {
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        internal bool CanDeleteSelectedSchedule()
        {
            return this.IsSchedulesChecked && this.SelectedSchedule != null;
        }

        /// <summary>
        /// Picks the initial mode. With no schedules, or with schedules but no active ids, only
        /// IsAlwaysOnChecked is set. Otherwise schedules mode is set and the matching schedules are
        /// marked active.
        /// </summary>
        private void SetSchedules(IEnumerable<WeeklySchedule> weeklySchedules, IEnumerable<string> activeScheduleIds)
        {
            if (!weeklySchedules.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            foreach (var weeklySchedule in weeklySchedules)
            {
                this.Schedules.Add(new SelectableScheduleViewModel(weeklySchedule));
            }

            // Always on is not selected if camera has active schedules
            if (!activeScheduleIds.Any())
            {
                this.IsAlwaysOnChecked = true;
                return;
            }

            this.IsSchedulesChecked = true;
            // Active ids with no matching schedule are skipped; for example, schedules A, B and C
            // with active ids B and X mark only B as active.
            foreach (var schedule in activeScheduleIds.Select(scheduleId => this.Schedules.FirstOrDefault(s => s.Id == scheduleId)).Where(schedule => schedule != null))
            {
                schedule.IsActive = true;
            }
        }

        private async Task AddNewScheduleAsync()
        {
            Log.Info("ControlEvent - add new schedule");
            // The dialog gets the current list and no existing schedule, whereas the edit path
            // passes the selected one.
            var viewModel = this.addEditScheduleDialogViewModelProvider(new AddEditScheduleDialogParameters(this.camera, this.Schedules, null));
            var dialogResult = this.viewService.ShowDialog<AddEditScheduleDialog>(this, viewModel);
            if (dialogResult == true)
            {
                // Refreshing with the new id marks the new schedule active and selects it.
                await this.RefreshScheduleListAsync(viewModel.NewSchedule.Id);
            }
        }

        private async Task DeleteSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - delete selected schedule");

            if (this.ShowDeleteDialogClickedYes())
            {
                // run delete task in a progress dialog
                try
                {
                    // RemoveSelectedScheduleAsync is invoked here, so its task is already running
                    // when it is handed to the progress dialog. A VapixException from the usage
                    // check or the removal lands in the catch below; errors while listing are
                    // handled inside the refresh itself.
                    await this.progressService.ShowProgressDialogAsync(this, this.RemoveSelectedScheduleAsync(), Properties.Resources.DeleteSchedule_Title, Properties.Resources.Schedule_DeleteSchedule);
                }
                catch (VapixException vex)
                {
                    Log.Warn("Failed to remove schedule {0} Error: {1}", this.SelectedSchedule.Name, vex);
                    var message = Properties.Resources.Schedule_DeleteError.FormatUI(this.SelectedSchedule.Name);
                    this.viewService.ShowMessageBox(this, message, Properties.Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        private bool ShowDeleteDialogClickedYes()
        {
            var question = Properties.Resources.DeleteSchedule_Confirmation.FormatUI(this.SelectedSchedule.Name);
            var dialogResult = this.viewService.ShowMessageBox(this, question, Properties.Resources.DeleteSchedule_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
            // Any result other than Yes, such as No or closing the box, cancels the delete.
            return dialogResult == MessageBoxResult.Yes;
        }

        private async Task RemoveSelectedScheduleAsync()
        {
            // The check runs before anything is removed, so a schedule still in use is never sent
            // to the service for removal.
            bool isDeleteAllowed = await this.IsOkToDeleteSelectedScheduleAsync();
            if (isDeleteAllowed)
            {
                // remove schedule
                await this.scheduleService.RemoveRecordScheduleAsync(this.camera.ToVapixDevice(), this.SelectedSchedule.Id);

                // update displayed schedules
                await this.RefreshScheduleListAsync();
            }
            else
            {
                this.viewService.ShowMessageBox(this, Properties.Resources.DeleteSchedule_NotAllowed, Properties.Resources.DeleteSchedule_Title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        private async Task<bool> IsOkToDeleteSelectedScheduleAsync()
        {
            // Asks the service which schedule ids other video sources of this camera have active;
            // the port and view flags shape how the camera is described to the service.
            var idsUsed = await this.scheduleService.GetOtherVideoSourcesActiveScheduleIdsAsync(this.camera.ToVapixCamera(this.isMultiplePortDevice, this.isMultipleViewDevice), CancellationToken.None);

            // Use by either source blocks deletion; being active only on this camera's own source
            // does not.
            if (idsUsed.Any(id => id == this.SelectedSchedule.Id) ||
                this.additionalActiveScheduleIds.Contains(this.SelectedSchedule.Id))
            {
                return false;
            }

            return true;
        }

        private async Task EditSelectedScheduleAsync()
        {
            Log.Info("ControlEvent - edit selected schedule");

            var viewModel = this.addEditScheduleDialogViewModelProvider(new AddEditScheduleDialogParameters(this.camera, this.Schedules, this.SelectedSchedule.Schedule));
            var dialogResult = this.viewService.ShowDialog<AddEditScheduleDialog>(this, viewModel);
            if (dialogResult == true)
            {
                // The dialog yields a schedule with its own id. The old-to-new pair is stored with
                // a UTC time so that references to the old id can be mapped.
                this.ScheduleEdits.Add(new ScheduleEdit { OldId = this.SelectedSchedule.Id, NewId = viewModel.NewSchedule.Id, EditTimestamp = DateTime.UtcNow });

                // Only an active schedule passes its new id, so the replacement inherits the
                // active flag and the selection; for an inactive one, the refresh skips the empty
                // id because of its whitespace check.
                var newScheduleId = this.SelectedSchedule.IsActive ? viewModel.NewSchedule.Id : string.Empty;
                await this.RefreshScheduleListAsync(newScheduleId);
            }
        }

        private async Task RefreshScheduleListAsync(string selectScheduleId = null)
        {
            // Set before the request, so it stays true even if listing fails.
            this.IsSchedulesUpdated = true;
            try
            {
                var result = await this.scheduleService.ListRecordSchedulesAsync(this.camera.ToVapixDevice(), CancellationToken.None);
                this.HandleListSchedulesResponse(result, selectScheduleId);
            }
            catch (VapixException vex)
            {
                // On a VapixException the current list and selection stay as they were.
                Log.Warn("Failed to list schedules for camera {0} Error: {1}", this.camera.Name, vex);
            }
        }

        private void HandleListSchedulesResponse(IEnumerable<WeeklySchedule> result, string selectScheduleId)
        {
            // Active ids are captured before the list is cleared, because the view models holding
            // them are rebuilt. For example, with A active and a refresh for N, both A and N come
            // back active; ids missing from the result simply stop matching.
            var activeScheduleIds = this.Schedules.Where(s => s.IsActive).Select(s => s.Id).ToList();
            if (!string.IsNullOrWhiteSpace(selectScheduleId))
            {
                activeScheduleIds.Add(selectScheduleId);
            }

            this.Schedules.Clear();
            foreach (var weeklySchedule in result)
            {
                var schedule = new SelectableScheduleViewModel(weeklySchedule)
                {
                    IsActive = activeScheduleIds.Contains(weeklySchedule.Id)
                };
                this.Schedules.Add(schedule);
            }

            // Selects the schedule whose id equals selectScheduleId, or nothing when no schedule
            // matches.
            this.SelectedSchedule = this.Schedules.FirstOrDefault(schedule => schedule.Id == selectScheduleId);
        }
    }
}
