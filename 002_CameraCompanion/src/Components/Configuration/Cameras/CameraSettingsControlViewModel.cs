/*
 * The page keeps one card view model per camera in Cameras. Every add, remove, update and reorder
 * snapshots its input and applies it on the UI thread, where cards are matched to cameras by id.
 * Whenever cards exist, the selection is kept on one of them. The rotate and remove commands are
 * enabled by the selection, so each change of selection re-evaluates them. Cards get callbacks so
 * they can select themselves, log recording starts and refresh those commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Telvonex.Core.DependencyInjection;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using CameraCompanion.Cameras;
using CameraCompanion.Components.Configuration.Cameras.AddCameraWizard;
using CameraCompanion.Configuration.ConfigurationTasks;
using CameraCompanion.Configuration.Private.Cameras.Private.Commands;
using CameraCompanion.Properties;
using global::Common.Help;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The camera settings page of the configuration: a card per camera of the site, in the site's order, the selected
    /// card, rotation of the selected camera, the "Add cameras" dialog (the cameras it adds are stored in the site), the
    /// remove camera dialog for the selected camera, the time settings of the site's cameras and the selected camera's
    /// video overlay. The site's camera list changes reach it through the camera-list
    /// observer (<see cref="CameraCompanion.Cameras.CameraServiceChanges.ICameraChanged"/>).
    /// </summary>
    [SingleInstance]
    internal class CameraSettingsControlViewModel : ViewModelBase, ICameraSettingsControlViewModel
    {
        /// <summary>
        /// Makes a card from a camera and the page's callbacks: Select, WarnOnConcurrentRecordings
        /// and UpdateRotateCommands.
        /// </summary>
        private readonly Func<CameraConfigurationViewModelParameters, ICameraConfigurationViewModel> cameraConfigurationViewModelProvider;
        private readonly IDispatcherService dispatcherService;
        private readonly IViewService viewService;
        private readonly Func<IAddCamerasDialogViewModel> addCamerasDialogProvider;
        private readonly Func<RemovableCamera, IRemoveCameraDialogViewModel> removeCameraDialogProvider;
        private readonly ICameraConfigurationAdapterService cameraConfigurationAdapterService;
        private readonly ICameraService cameraService;
        /// <summary>
        /// Kept as RelayCommand rather than ICommand so that UpdateRotateCommands can raise
        /// CanExecuteChanged on it.
        /// </summary>
        private readonly RelayCommand removeCameraCommand;
        private readonly RelayCommand rotateCameraClockwiseCommand;
        private readonly RelayCommand rotateCameraCounterclockwiseCommand;

        public CameraSettingsControlViewModel(
            Func<CameraConfigurationViewModelParameters, ICameraConfigurationViewModel> cameraConfigurationViewModelProvider,
            IDispatcherService dispatcherService,
            IViewService viewService,
            Func<IAddCamerasDialogViewModel> addCamerasDialogProvider,
            Func<RemovableCamera, IRemoveCameraDialogViewModel> removeCameraDialogProvider,
            ICameraConfigurationAdapterService cameraConfigurationAdapterService,
            Func<SetTimeParameter, ITimeSettingsCommand> timeSettingsCommandProvider,
            Func<VideoOverlayParameters, IVideoOverlayCommand> videoOverlayCommandProvider,
            ICameraService cameraService)
        {
            this.cameraConfigurationViewModelProvider = cameraConfigurationViewModelProvider;
            this.dispatcherService = dispatcherService;
            this.viewService = viewService;
            this.addCamerasDialogProvider = addCamerasDialogProvider;
            this.removeCameraDialogProvider = removeCameraDialogProvider;
            this.cameraConfigurationAdapterService = cameraConfigurationAdapterService;
            this.cameraService = cameraService;

            Cameras = new ObservableCollection<ICameraConfigurationViewModel>();
            // The action assumes a selected card; CanRotate enables it only when a card is
            // selected and supports rotation.
            rotateCameraClockwiseCommand = new RelayCommand(() => SelectedCamera.RotateCameraClockwise(), CanRotate);
            rotateCameraCounterclockwiseCommand = new RelayCommand(() => SelectedCamera.RotateCameraCounterclockwise(), CanRotate);
            // The provider gives a fresh dialog view model each time the dialog opens.
            AddCamerasCommand = new RelayCommand(() => viewService.ShowDialog<AddCamerasDialog>(this, addCamerasDialogProvider()));
            removeCameraCommand = new RelayCommand(RemoveSelectedCamera, () => SelectedCamera != null);
            TimeSettingsCommand = timeSettingsCommandProvider(new SetTimeParameter(this));
            // The overlay command is given a getter, not the card itself, so it reads whatever
            // card is selected when it runs.
            VideoOverlayCommand = videoOverlayCommandProvider(new VideoOverlayParameters(this, () => SelectedCamera));
        }

        public ObservableCollection<ICameraConfigurationViewModel> Cameras { get; private set; }

        public ICameraConfigurationViewModel SelectedCamera
        {
            get { return Get<ICameraConfigurationViewModel>(); }
            set
            {
                // Only a change to a different, non-null card is logged; the value is set either
                // way.
                if (value != null && value != SelectedCamera)
                {
                    Log.Info("ControlEvent - Selected camera {0}", value.Camera);
                }

                Set(value);
                // Rotation and removal depend on the selection, so their enabled state is
                // re-evaluated after every set, including a set to null.
                UpdateRotateCommands();
            }
        }

        /// <summary>
        /// Set by the list's drag and drop when a card has been dropped in its new place: the cards' order is stored in
        /// the site, and the flag is cleared for the next drop.
        /// </summary>
        public bool ItemDropped
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                if (value)
                {
                    // Cameras already holds the cards in their dropped order, so the cameras are
                    // handed to the camera service in that order.
                    cameraService.ReorderCameras(Cameras.Select(card => card.Camera).ToList());
                    // Resetting to false means the next drop sets true again as a new change.
                    Set(false);
                }
            }
        }

        public ICommand RotateCameraCounterclockwiseCommand
        {
            get { return rotateCameraCounterclockwiseCommand; }
        }

        public ICommand RotateCameraClockwiseCommand
        {
            get { return rotateCameraClockwiseCommand; }
        }

        public ICommand AddCamerasCommand { get; private set; }

        public ICommand RemoveCameraCommand
        {
            get { return removeCameraCommand; }
        }

        public ICommand TimeSettingsCommand { get; private set; }

        public ICommand VideoOverlayCommand { get; private set; }

        public string Title
        {
            get { return Resources.CameraConfigurationControlViewModel_Title; }
        }

        public string ToolTip
        {
            get { return Resources.CameraConfigurationControlViewModel_ToolTip; }
        }

        public HelpId HelpId
        {
            get { return HelpId.CameraSettings; }
        }

        public void AddCameras(IEnumerable<Camera> camerasToAdd, bool isAtLogIn = false)
        {
            // Snapshots the input on the calling thread before the dispatch; isAtLogIn only
            // changes the log line.
            var cameras = camerasToAdd.ToList();
            Log.Info("Adding {0} cameras to the camera settings{1}", cameras.Count, isAtLogIn ? " at log in" : string.Empty);

            dispatcherService.DispatchOnUIThread(() =>
            {
                // Where is evaluated as the loop runs, so a camera listed twice finds the card
                // added for its first entry and gets only one card.
                foreach (var camera in cameras.Where(camera => Find(camera) == null))
                {
                    Cameras.Add(cameraConfigurationViewModelProvider(
                        new CameraConfigurationViewModelParameters(camera, Select, WarnOnConcurrentRecordings, UpdateRotateCommands)));
                }

                // An existing selection is kept; the first card is chosen only when nothing is
                // selected.
                if (SelectedCamera == null)
                {
                    SelectedCamera = Cameras.FirstOrDefault();
                }
            });
        }

        public void RemoveCameras(IEnumerable<Camera> camerasToRemove)
        {
            var cameras = camerasToRemove.ToList();
            Log.Info("Removing {0} cameras from the camera settings", cameras.Count);

            dispatcherService.DispatchOnUIThread(() =>
            {
                // Cameras without a card are skipped. Each card is told to remove its camera
                // before it leaves the collection.
                foreach (var cameraConfigurationViewModel in cameras.Select(Find).Where(card => card != null))
                {
                    cameraConfigurationViewModel.RemoveCamera();
                    Cameras.Remove(cameraConfigurationViewModel);
                }

                // When the selected card was removed, the selection moves to the first remaining
                // card, or to null when none are left.
                if (SelectedCamera == null || !Cameras.Contains(SelectedCamera))
                {
                    SelectedCamera = Cameras.FirstOrDefault();
                }
            });
        }

        public void UpdateCameras(IEnumerable<Camera> cameras)
        {
            var updatedCameras = cameras.ToList();
            Log.Info("Updating {0} cameras in the camera settings", updatedCameras.Count);

            dispatcherService.DispatchOnUIThread(() =>
            {
                foreach (var camera in updatedCameras)
                {
                    var cameraConfigurationViewModel = Find(camera);
                    // Cameras without a card are ignored; updating never adds a card.
                    if (cameraConfigurationViewModel != null)
                    {
                        cameraConfigurationViewModel.UpdateCamera(camera);
                    }
                }
            });
        }

        public void ReorderCameras(IEnumerable<Camera> cameras)
        {
            var order = cameras.ToList();
            Log.Info("Reordering the camera settings");

            dispatcherService.DispatchOnUIThread(() =>
            {
                // Cards are moved one by one into the slot given by their place in the order. For
                // example, with [A, B, C] and order [C, A], C moves from 2 to 0, giving [C, A, B],
                // and A already sits at 1. Cards not in the order, such as B here, end up after
                // the ordered ones.
                var position = 0;
                foreach (var cameraConfigurationViewModel in order.Select(Find).Where(card => card != null))
                {
                    var index = Cameras.IndexOf(cameraConfigurationViewModel);
                    // Cameras without a card do not take a position, so the cards that do exist
                    // stay packed from the front.
                    if (index != position)
                    {
                        Cameras.Move(index, position);
                    }

                    position++;
                }
            });
        }

        public override string ToString()
        {
            // The page's title also serves as its string form.
            return Title;
        }

        private ICameraConfigurationViewModel Find(Camera camera)
        {
            // Matches by Camera.Id, so a new Camera object with the same id still finds its card;
            // returns null when no card matches.
            return Cameras.FirstOrDefault(card => card.Camera.Id.Equals(camera.Id));
        }

        private void Select(ICameraConfigurationViewModel cameraConfigurationViewModel)
        {
            // Passed to every card so that a card can make itself the selected one through the
            // property setter, which also refreshes the commands.
            SelectedCamera = cameraConfigurationViewModel;
        }

        private void WarnOnConcurrentRecordings(Camera camera)
        {
            // Only logs; for example, "3 of 5 cameras" counts the cards with active recordings
            // against all cards.
            Log.Info("Recording turned on for {0}; {1} of {2} cameras of the site record", camera,
                Cameras.Count(card => card.HasActiveRecordings()), Cameras.Count);
        }

        /// <summary>
        /// Opens the remove camera dialog for the selected camera, with where it records and whether it records now.
        /// </summary>
        private void RemoveSelectedCamera()
        {
            var camera = SelectedCamera.Camera;
            // Several cameras can share a serial number, so the configurations are narrowed to
            // this camera's id. The camera's selected storage configuration is taken from the
            // match, and it is null when nothing matches.
            var storage = cameraConfigurationAdapterService.GetCameraConfigurations(camera.SerialNumber)
                .Where(configuration => configuration.Camera.Id.Equals(camera.Id))
                .Select(configuration => configuration.SelectedStorageConfiguration)
                .FirstOrDefault();
            // Without a storage configuration, the path is null and auto-configurable is false.
            var removableCamera = new RemovableCamera(camera, storage?.Path, SelectedCamera.HasActiveRecordings(), storage != null && storage.IsAutoConfigurable);
            viewService.ShowDialog<RemoveCameraDialog>(this, removeCameraDialogProvider(removableCamera));
        }

        private bool CanRotate()
        {
            // Rotation needs a selected card that reports rotation support.
            return SelectedCamera != null && SelectedCamera.IsRotationSupported;
        }

        private void UpdateRotateCommands()
        {
            rotateCameraClockwiseCommand.RaiseCanExecuteChanged();
            rotateCameraCounterclockwiseCommand.RaiseCanExecuteChanged();
            // The remove command shares this refresh because it too depends on the selection.
            removeCameraCommand.RaiseCanExecuteChanged();
        }
    }
}
