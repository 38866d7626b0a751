/*
 * Offers a choice between video motion, PIR motion and a custom trigger, based on the capability
 * flags and recording type taken from the parameters object. The view binds to three selection
 * flags and to visibilities that hide options the camera lacks. GetSelectedRecordingType turns the
 * current flags back into a RecordingType, choosing the newest video motion variant the camera
 * supports. A command opens the VMD configuration dialog for the same camera.
 */
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.Recordings.ActionRules;
using CameraCompanion.Recordings.MotionDetection;

namespace CameraCompanion.Recordings.Profiles.MotionSelection
{
    internal class MotionSelectionControlViewModel : ViewModelBase, IMotionSelectionControlViewModel
    {
        private readonly Camera camera;
        private readonly RecordingType recordingType;
        private readonly bool hasApplicationSupport;
        private readonly bool hasVmd3Support;
        private readonly bool hasPirSupport;
        private readonly bool hasCustomTrigger;

        public MotionSelectionControlViewModel(MotionSelectionControlViewModelParameters parameters, IVmdDialogDisplayer vmdDialogDisplayer)
        {
            Parameter.RequiresNotNull(parameters);

            camera = parameters.Camera;
            recordingType = parameters.RecordingType;
            hasApplicationSupport = parameters.HasApplicationSupport;
            hasVmd3Support = parameters.HasVmd3Support;
            hasPirSupport = parameters.HasPirSupport;
            // The custom trigger option is offered only when the recording type given at
            // construction already is CustomTrigger.
            hasCustomTrigger = recordingType == RecordingType.CustomTrigger;

            // Passes this view model to the dialog displayer along with the camera.
            DisplayVmdDialogCommand = new RelayCommandAsync(() => vmdDialogDisplayer.DisplayVmdConfigurationDialogAsync(camera, this));

            InitializeSelection();
        }

        public ICommand DisplayVmdDialogCommand { get; private set; }

        public bool IsVideoMotionSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsPirMotionSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public bool IsCustomTriggerSelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        /// <summary>
        /// The video choice is hidden when it would be the only choice, that is with no PIR support
        /// and no custom trigger.
        /// </summary>
        public Visibility VideoMotionSelectionVisibility => HasOnlyVideoMotionDetection
                                                                ? Visibility.Collapsed
                                                                : Visibility.Visible;

        public Visibility PirMotionSelectionVisibility => hasPirSupport
                                                            ? Visibility.Visible
                                                            : Visibility.Collapsed;

        public Visibility CustomTriggerSelectionVisibility => hasCustomTrigger
                                                                ? Visibility.Visible
                                                                : Visibility.Collapsed;

        private bool HasOnlyVideoMotionDetection => !hasPirSupport && !hasCustomTrigger;

        /// <summary>
        /// PIR wins over the custom trigger and both win over video, so if several flags are true
        /// at once, only the first match in that order counts.
        /// </summary>
        public RecordingType GetSelectedRecordingType()
        {
            if (IsPirMotionSelected)
            {
                return RecordingType.PirMotion;
            }

            if (IsCustomTriggerSelected)
            {
                return RecordingType.CustomTrigger;
            }

            return GetLatestVmdSupport();
        }

        /// <summary>
        /// Picks the newest video motion type available: with Vmd3 support it returns Vmd3 whatever
        /// the application flag says; without Vmd3 and without application support it returns
        /// VideoMotion; otherwise Vmd2.
        /// </summary>
        private RecordingType GetLatestVmdSupport()
        {
            if (hasVmd3Support)
            {
                return RecordingType.Vmd3;
            }
            if (!hasApplicationSupport)
            {
                return RecordingType.VideoMotion;
            }
            return RecordingType.Vmd2;
        }

        /// <summary>
        /// Every recording type other than PirMotion and CustomTrigger, including Vmd2, Vmd3 and
        /// VideoMotion, starts with the video option selected.
        /// </summary>
        private void InitializeSelection()
        {
            switch (recordingType)
            {
                case RecordingType.PirMotion:
                    IsPirMotionSelected = true;
                    break;
                case RecordingType.CustomTrigger:
                    IsCustomTriggerSelected = true;
                    break;
                default:
                    IsVideoMotionSelected = true;
                    break;
            }
        }
    }
}
