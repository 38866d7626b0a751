/*
 * Holds one camera's row on the recordings timeline, exposing its camera, brush, selection, hover,
 * visibility, search and export state for binding. IsSearching, IsVisible and SearchResult raise
 * notifications for every property, so derived values such as RecordingsVisibility and StatusText
 * refresh with them. IsExporting instead raises ExportStateChanged for listeners. The export and
 * timeline view models are passed in and exposed unchanged.
 */
using System;
using System.Windows;
using Telvonex.UI.Mvvm;
using Services.Components.Cameras;
using Services.Components.Playback;
using System.Windows.Media;
using Services.Components.Playback.Scheduling;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Components.Recordings.Timeline
{
    public class TimelineControlItemViewModel : ViewModelBase, ITimelineControlItemViewModel
    {
        private readonly IExportViewModel exportViewModel;
        private readonly ITimelineControlViewModel timelineControlViewModel;

        public TimelineControlItemViewModel(IExportViewModel exportViewModel,
                                            ITimelineControlViewModel timelineControlViewModel,
                                            Camera camera,
                                            Brush timelineBrush)
        {
            // Only the camera is checked, since CameraName and CameraId read it directly; the
            // export view model, timeline view model and brush are taken as given without a check.
            Parameter.RequiresNotNull(camera, "camera");

            this.exportViewModel = exportViewModel;
            this.timelineControlViewModel = timelineControlViewModel;
            Camera = camera;
            TimelineBrush = timelineBrush;
            // Rows start visible.
            IsVisible = true;
        }

        public event EventHandler ExportStateChanged;

        public IExportViewModel ExportViewModel
        {
            get { return exportViewModel; }
        }

        public ITimelineControlViewModel TimelineControlViewModel
        {
            get { return timelineControlViewModel; }
        }

        /// <summary>
        /// The setter raises no change notification, so bindings to CameraName and CameraId do not
        /// update by themselves when the camera is replaced.
        /// </summary>
        public Camera Camera { get; set; }

        public string CameraName
        {
            get { return Camera.Name; }
        }

        public CameraId CameraId
        {
            get { return Camera.Id; }
        }

        public Brush TimelineBrush
        {
            get { return Get<Brush>(); }
            set { Set(value); }
        }

        public bool IsSearching
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // Notifies every property so that RecordingsVisibility, which derives from
                // IsSearching, updates too.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility RecordingsVisibility
        {
            // Recordings are hidden while a search runs.
            get { return IsSearching ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsSelected
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsVisible
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                NotifyAllPropertiesChanged();
            }
        }

        public bool IsExporting
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                // Raises ExportStateChanged after the value is stored, so handlers read the new
                // IsExporting.
                OnExportStateChanged();
            }
        }

        public bool IsHovered
        {
            get { return Get<bool>();}
            set { Set(value); }
        }

        public SchedulerResult SearchResult
        {
            get { return Get<SchedulerResult>(); }
            set
            {
                Set(value);
                // Notifies every property so that StatusText, which derives from SearchResult,
                // refreshes.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility StatusVisibility
        {
            get { return Get<Visibility>(); }
            set { Set(value); }
        }

        public string StatusText
        {
            get
            {
                // Only the four failure results map to text; any other result gives an empty
                // string.
                switch (SearchResult)
                {
                    case SchedulerResult.NoContact:
                        return Properties.Resources.SearchStatus_NoContact;
                    case SchedulerResult.Failed:
                        return Properties.Resources.SearchStatus_Failed;
                    case SchedulerResult.InvalidCredentials:
                        return Properties.Resources.SearchStatus_InvalidCredentials;
                    case SchedulerResult.Incapable:
                        return Properties.Resources.SearchStatus_Incapable;
                    default:
                        return string.Empty;
                }
            }
        }

        private void OnExportStateChanged()
        {
            // With no subscribers, nothing is raised.
            if (ExportStateChanged != null)
            {
                ExportStateChanged(this, EventArgs.Empty);
            }
        }
    }
}
