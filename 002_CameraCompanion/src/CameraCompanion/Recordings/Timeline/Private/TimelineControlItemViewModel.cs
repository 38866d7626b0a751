/*
 * View model for one camera's row in a timeline control. It holds the camera, the row's brush and
 * its visibility, selection, hover, search and export flags. Most properties are stored through
 * ViewModelBase Get/Set under string keys. RecordingsVisibility and StatusText keep no value of
 * their own: they are computed from IsSearching and SearchResult, whose setters call
 * NotifyAllPropertiesChanged after storing. Assigning IsExporting raises ExportStateChanged so
 * listeners can react to the export state.
 */
namespace CameraCompanion.Recordings.Timeline.Private
{
    using System;
    using System.Windows;
    using System.Windows.Media;

    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;

    using Cameras;

    using Export;

    using Playback;

    using Properties;

    internal class TimelineControlItemViewModel : ViewModelBase, ITimelineControlItemViewModel
    {
        #region Construction

        /// <summary>
        /// Creates an instance of this class
        /// </summary>
        /// <param name="exportViewModel">Export view model</param>
        /// <param name="timelineControlViewModel">Parent timeline control view model</param>
        /// <param name="camera">Camera associated with this item</param>
        /// <param name="timelineBrush">Timeline brush</param>
        /// <param name="isVisible">Indicates whether or not this item is visible</param>
        /// <exception cref="ArgumentException">A required parameter is null</exception>
        public TimelineControlItemViewModel(
            IExportViewModel exportViewModel,
            ITimelineControlViewModel timelineControlViewModel,
            Camera camera,
            Brush timelineBrush,
            bool isVisible)
        {
            // Only camera is checked here; exportViewModel, timelineControlViewModel and
            // timelineBrush are stored as given, even if null. CameraName and CameraId read
            // through Camera.
            Parameter.RequiresNotNull(camera, "camera");

            this.exportViewModel = exportViewModel;
            this.timelineControlViewModel = timelineControlViewModel;
            Camera = camera;
            TimelineBrush = timelineBrush;
            IsVisible = isVisible;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Raised with EventArgs.Empty after every assignment to IsExporting, once the new value is
        /// stored.
        /// </summary>
        public event EventHandler<EventArgs> ExportStateChanged;

        public IExportViewModel ExportViewModel
        {
            get
            {
                return exportViewModel;
            }
        }

        public ITimelineControlViewModel TimelineControlViewModel
        {
            get
            {
                return timelineControlViewModel;
            }
        }

        /// <summary>
        /// Indicates whether or not the item is currently selected
        /// </summary>
        public bool IsSelected
        {
            // The string key passed to Get and Set must be the same in both accessors, or the
            // getter reads a different slot than the setter wrote.
            get { return Get<bool>("IsSelected"); }
            set { Set(value, "IsSelected"); }
        }

        /// <summary>
        /// Camera associated with this item
        /// </summary>
        public Camera Camera { get; set; }

        public string CameraName
        {
            // Read from Camera on each access, so it follows whatever Camera currently holds.
            get { return Camera.Name; }
        }

        public CameraId CameraId
        {
            get { return Camera.Id; }
        }

        /// <summary>
        /// Indicates whether this item is visible (or hidden from the view)
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return Get<bool>("IsVisible");
            }
            set
            {
                Set(value, "IsVisible");
                // Visibility is signalled for every property, not just IsVisible, so bindings on
                // this row are asked to re-read their values.
                NotifyAllPropertiesChanged();
            }
        }

        public Brush TimelineBrush
        {
            get { return Get<Brush>("TimelineBrush"); }
            set { Set(value, "TimelineBrush"); }
        }

        public bool IsSearching
        {
            get { return Get<bool>("IsSearching"); }
            set
            {
                Set(value, "IsSearching");

                // RecordingsVisibility is derived from IsSearching and has no setter, so it is
                // refreshed only by this general notification.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility RecordingsVisibility
        {
            // For example, while a search runs (IsSearching true) the recordings are Collapsed;
            // once it ends they become Visible again.
            get { return IsSearching ? Visibility.Collapsed : Visibility.Visible; }
        }

        public bool IsExporting
        {
            get { return Get<bool>("IsExporting"); }
            set
            {
                Set(value, "IsExporting");

                // The event fires after Set, so handlers that read IsExporting see the new value.
                OnExportStateChanged();
            }
        }

        /// <summary>
        /// Indicates whether the item is currently hovered by the mouse cursor
        /// </summary>
        public bool IsHovered
        {
            get { return Get<bool>("IsHovered"); }
            set { Set(value, "IsHovered"); }
        }

        public SchedulerResult SearchResult
        {
            get { return Get<SchedulerResult>("SearchResult"); }
            set
            {
                Set(value, "SearchResult");
                // StatusText is derived from SearchResult and is refreshed only by this general
                // notification.
                NotifyAllPropertiesChanged();
            }
        }

        public Visibility StatusVisibility
        {
            // Stored on its own and not derived from SearchResult here, so it must be set
            // separately to show or hide the status.
            get { return Get<Visibility>("StatusVisibility"); }
            set { Set(value, "StatusVisibility"); }
        }

        public string StatusText
        {
            get
            {
                // Maps each result to a localized resource string. For example, InvalidCredentials
                // gives Resources.SearchStatus_InvalidCredentials. None and any value not listed
                // give an empty string.
                switch (SearchResult)
                {
                    case SchedulerResult.None:
                    default:
                        return string.Empty;
                    case SchedulerResult.NoContact:
                        return Resources.SearchStatus_NoContact;
                    case SchedulerResult.VapixError:
                        return Resources.SearchStatus_Failed;
                    case SchedulerResult.InvalidCredentials:
                        return Resources.SearchStatus_InvalidCredentials;
                    case SchedulerResult.Incapable:
                        return Resources.SearchStatus_Incapable;
                }
            }
        }

        #endregion

        #region Private Methods

        private void OnExportStateChanged()
        {
            // Checks for subscribers first, so setting IsExporting with no handlers attached does
            // not throw.
            if (ExportStateChanged != null)
            {
                ExportStateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// Assigned once in the constructor and exposed read-only through ExportViewModel and
        /// TimelineControlViewModel.
        /// </summary>
        private readonly IExportViewModel exportViewModel;
        private readonly ITimelineControlViewModel timelineControlViewModel;
    }
}
