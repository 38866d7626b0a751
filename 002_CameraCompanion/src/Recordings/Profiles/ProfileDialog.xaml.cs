/*
 * Defines a WPF window for editing a recording profile, plus a parameter object that carries
 * everything the dialog is given. The window's constructor only loads its XAML. The data arrives
 * through ProfileDialogParameters, which checks its required inputs once in the constructor and
 * then exposes them through properties that only that constructor can set.
 */
namespace CameraCompanion.Recordings.Profiles
{
    using System.Linq;
    using System.Windows;
    using CameraCompanion.Cameras;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Recordings.Schedules;

    /// <summary>
    /// Interaction logic for ProfileDialog.xaml
    /// </summary>
    internal partial class ProfileDialog : Window
    {
        public ProfileDialog()
        {
            // Loads the window's XAML markup; it must run before any named element of the dialog
            // is used.
            this.InitializeComponent();
        }
    }

    /// <summary>
    /// Groups the camera, its capability flags, the recording type, stream profiles, resolutions
    /// and schedule ids so they travel as one object; nothing outside the constructor can change
    /// them after creation.
    /// </summary>
    internal class ProfileDialogParameters
    {
        public ProfileDialogParameters(
            Camera camera,
            bool hasPirSupport,
            System.Collections.Generic.IEnumerable<Resolution> resolutions,
            System.Collections.Generic.IEnumerable<string> activeScheduleIds,
            System.Collections.Generic.IEnumerable<WeeklySchedule> schedules,
            Recordings.ActionRules.RecordingType recordingType,
            StreamProfile selectedStreamProfile,
            System.Collections.Generic.IEnumerable<StreamProfile> availableProfiles,
            System.Collections.Generic.IEnumerable<string> additionalActiveScheduleIds,
            bool isEnabled,
            bool hasApplicationSupport,
            bool hasVmd3Support,
            bool isMultipleViewDevice,
            bool isMultiplePortDevice)
        {
            // Only camera, resolutions, additionalActiveScheduleIds, selectedStreamProfile and
            // availableProfiles are null-checked; activeScheduleIds and schedules are stored
            // unchecked and may be null.
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(camera);
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(resolutions);
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(additionalActiveScheduleIds);
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(selectedStreamProfile);
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(availableProfiles);
            // At least one available profile is required. Any() enumerates the sequence, and
            // because the reference itself is stored below, a lazily built sequence is enumerated
            // again by each later reader.
            Telvonex.Core.Contracts.Parameter.Requires(availableProfiles.Any());
            this.Camera = camera;
            this.HasPirSupport = hasPirSupport;
            this.RecordingType = recordingType;
            this.SelectedStreamProfile = selectedStreamProfile;
            this.AvailableProfiles = availableProfiles;
            this.AdditionalActiveScheduleIds = additionalActiveScheduleIds;
            this.Resolutions = resolutions;
            this.ActiveScheduleIds = activeScheduleIds;
            this.Schedules = schedules;
            this.IsEnabled = isEnabled;
            this.HasApplicationSupport = hasApplicationSupport;
            this.HasVmd3Support = hasVmd3Support;
            this.IsMultipleViewDevice = isMultipleViewDevice;
            this.IsMultiplePortDevice = isMultiplePortDevice;
        }

        public Camera Camera { get; private set; }
        public bool HasPirSupport { get; private set; }
        public bool HasApplicationSupport { get; private set; }
        public bool HasVmd3Support { get; private set; }
        public bool IsMultipleViewDevice { get; private set; }
        public bool IsMultiplePortDevice { get; private set; }
        public bool IsEnabled { get; private set; }
        public Recordings.ActionRules.RecordingType RecordingType { get; private set; }
        public StreamProfile SelectedStreamProfile { get; private set; }
        public System.Collections.Generic.IEnumerable<StreamProfile> AvailableProfiles { get; private set; }
        public System.Collections.Generic.IEnumerable<string> AdditionalActiveScheduleIds { get; private set; }
        public System.Collections.Generic.IEnumerable<Resolution> Resolutions { get; private set; }
        public System.Collections.Generic.IEnumerable<string> ActiveScheduleIds { get; private set; }
        public System.Collections.Generic.IEnumerable<WeeklySchedule> Schedules { get; private set; }
    }
}
