/*
 * Drives the full-screen window that shows cameras as a square split grid or as a sequence. It
 * keeps the grid size in currentRows and currentColumns, builds split and sequence view models
 * through provider delegates, and gives both command bundles whose check-state delegates read this
 * object's properties. CurrentContent picks sequence or split on every read from a stored setting
 * and whether at least two cells hold real cameras. Layout, sequence and quality changes save the
 * split configuration before switching, and unloading saves it, then zeroes the grid size so the
 * next read of SplitControlViewModel rebuilds from the default size.
 */
namespace CameraCompanion.LiveView.FullScreen.Split.Private
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.LiveView.FullScreen.Private;
    using CameraCompanion.LiveView.FullScreen.Sequence;
    using CameraCompanion.LiveView.FullScreen.Sequence.Private;
    using CameraCompanion.Recordings.Playback;
    using Microsoft.Win32;

    internal class SplitViewWindowViewModel : FullScreenWindowViewModelBase, ISplitViewWindowViewModel
    {
        private readonly ICommand toggleShowSequenceCommand;
        private readonly ICommand showSplitCommand;
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly Func<SplitControlViewModelParameters, ISplitControlViewModel> splitControlProvider;
        private readonly Func<SequenceControlViewModelParameters, ISequenceControlViewModel> sequenceControlProvider;
        private readonly IShowFullScreenAsSequenceSetting showFullScreenAsSequenceSetting;
        private readonly IVideoStretchSetting videoStretchSetting;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        private readonly FullScreenWindowCommands fullScreenCommands;
        private readonly SequenceWindowCommands sequenceCommands;
        /// <summary>
        /// Zero means the size has not been loaded from settings; ShowSplit always sets rows and
        /// columns to the same number.
        /// </summary>
        private int currentRows;
        private int currentColumns;
        /// <summary>
        /// Replaced on every layout change and on the lazy rebuild in SplitControlViewModel.
        /// </summary>
        private ISplitControlViewModel splitControlViewModel;
        /// <summary>
        /// Created lazily and dropped whenever IsInSequence becomes false.
        /// </summary>
        private ISequenceControlViewModel sequenceControlViewModel;

        public SplitViewWindowViewModel(
            IMouseCursorHandler mouseCursorHandler,
            IFullScreenSettingsService fullScreenSettingsService,
            IPowerModeService powerModeService,
            Func<SplitControlViewModelParameters, ISplitControlViewModel> splitControlProvider,
            Func<SequenceControlViewModelParameters, ISequenceControlViewModel> sequenceControlProvider,
            IShowFullScreenAsSequenceSetting showFullScreenAsSequenceSetting,
            IVideoStretchSetting videoStretchSetting,
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting)
            : base(mouseCursorHandler, powerModeService)
        {
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.splitControlProvider = splitControlProvider;
            this.sequenceControlProvider = sequenceControlProvider;
            this.showFullScreenAsSequenceSetting = showFullScreenAsSequenceSetting;
            this.videoStretchSetting = videoStretchSetting;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;

            showSplitCommand = new RelayCommand(ShowSplit);

            toggleShowSequenceCommand = new RelayCommand(
                ToggleShowSequenceMode,
                CanToggleShowSequenceMode);

            WindowState = WindowState.Normal;

            // Check states are passed as delegates, so the menus read live values rather than
            // values taken at construction.
            fullScreenCommands = new FullScreenWindowCommands(
                ShowSplitCommand,
                OkCommand,
                ToggleShowSequenceCommand,
                new RelayCommand(ToggleStretchMode),
                new RelayCommand(ToggleStreamQuality),
                () => IsInSequence,
                () => IsHighQualitySelected,
                () => IsSingleCameraChecked,
                () => IsTwoByTwoChecked,
                () => IsThreeByThreeChecked,
                () => IsFourByFourChecked,
                () => IsFiveByFiveChecked);

            sequenceCommands = new SequenceWindowCommands(
                ShowSplitCommand,
                OkCommand,
                ToggleShowSequenceCommand,
                new RelayCommand(ToggleStretchMode),
                new RelayCommand(ToggleStreamQuality),
                () => IsHighQualitySelected,
                () => IsTwoByTwoChecked,
                () => IsThreeByThreeChecked,
                () => IsFourByFourChecked,
                () => IsFiveByFiveChecked);

            // currentRows and currentColumns are still zero here, so the first read of
            // SplitControlViewModel replaces this 1x1 split with one of the default size.
            var parameters = new SplitControlViewModelParameters(fullScreenCommands, 1, 1, null); // we always start with a 1x1 split
            splitControlViewModel = splitControlProvider(parameters);
        }

        public ISplitControlViewModel SplitControlViewModel
        {
            get
            {
                // After construction or OnUnloaded the size is zero, so this read loads the
                // default size, for example 3x3, and builds a fresh split without a preselected
                // camera.
                if (currentColumns == 0 || currentRows == 0)
                {
                    currentColumns = fullScreenSettingsService.DefaultSplitColumns;
                    currentRows = fullScreenSettingsService.DefaultSplitRows;
                    var parameters = new SplitControlViewModelParameters(fullScreenCommands, currentRows, currentColumns, null);
                    splitControlViewModel = splitControlProvider(parameters);
                }

                return splitControlViewModel;
            }
        }

        public ISequenceControlViewModel SequenceControlViewModel
        {
            get
            {
                if (sequenceControlViewModel == null)
                {
                    // Built with the grid size at first read; ShowSplit leaves sequence mode
                    // first, which clears this field, so a later sequence uses the new size.
                    sequenceControlViewModel = sequenceControlProvider(new SequenceControlViewModelParameters(
                        sequenceCommands,
                        currentRows,
                        currentColumns));
                }

                return sequenceControlViewModel;
            }
        }

        public override IViewModelBase CurrentContent
        {
            get
            {
                // Recomputed on each read through the IsInSequence setter; with the setting on but
                // only one real camera, IsInSequence becomes false, the setting is written back as
                // false and the split is shown.
                IsInSequence = showFullScreenAsSequenceSetting.Value;
                // Reading SplitControlViewModel here can trigger its lazy rebuild from the default
                // size.
                var hasVisibleVideoStreams = SplitControlViewModel.SplitItems
                    .Count(item => item.Camera is EmptyCamera == false) >= 2;
                IsInSequence = IsInSequence && hasVisibleVideoStreams;

                if (IsInSequence)
                {
                    return SequenceControlViewModel;
                }

                return SplitControlViewModel;
            }
        }

        public override string FullScreenText => Properties.Resources.SplitViewWindowViewModel_FullScreenText;

        public ICommand ShowSplitCommand => showSplitCommand;

        public ICommand ToggleShowSequenceCommand => toggleShowSequenceCommand;

        public bool IsLoaded
        {
            get => Get<bool>();
            private set => Set(value);
        }

        public bool IsSingleCameraChecked
        {
            // Grids are square, so only rows are compared; the setters only log, so a binding
            // cannot change the layout, which changes only through ShowSplitCommand.
            get => currentRows == 1;

            set
            {
                Log.Debug("IsSingleCameraChecked= {0}", value);
            }
        }

        public bool IsTwoByTwoChecked
        {
            get => currentRows == 2;

            set
            {
                Log.Debug("IsTwoByTwoChecked= {0}", value);
            }
        }

        public bool IsThreeByThreeChecked
        {
            get => currentRows == 3;

            set
            {
                Log.Debug("IsThreeByThreeChecked = {0}", value);
            }
        }

        public bool IsFourByFourChecked
        {
            get => currentRows == 4;

            set
            {
                Log.Debug("IsFourByFourChecked= {0}", value);
            }
        }

        public bool IsFiveByFiveChecked
        {
            get => currentRows == 5;

            set
            {
                Log.Debug("IsFiveByFiveChecked= {0}", value);
            }
        }

        public bool IsInSequence
        {
            get => Get<bool>();
            set
            {
                Set(value);
                // Writes the setting back only when it differs, so CurrentContent copying the
                // setting in does not store it again.
                if (showFullScreenAsSequenceSetting.Value != value)
                {
                    showFullScreenAsSequenceSetting.Value = IsInSequence;
                }

                if (!value)
                {
                    // Dropping the sequence view model makes the next sequence rebuild with the
                    // then-current grid size.
                    sequenceControlViewModel = null;
                }
            }
        }

        public bool IsHighQualitySelected
        {
            get => Get<bool>();
            set => Set(value);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            IsLoaded = true;
            IsHighQualitySelected = preferHigherQualityVideoSetting.Value;
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Uses the field, not the property, so unloading never triggers the lazy rebuild; the
            // configuration is saved before the size is zeroed so it records the current size.
            splitControlViewModel.OnUnloaded();
            SaveConfiguration();
            IsLoaded = false;
            // Zero size makes the next SplitControlViewModel read rebuild from the default size.
            currentRows = 0;
            currentColumns = 0;
        }

        protected override void OnPowerModeChanged(object sender, PowerModeChangedEventArgs eventArgs)
        {
            base.OnPowerModeChanged(sender, eventArgs);

            if (eventArgs.Mode == PowerModes.Resume)
            {
                // Streams are restarted when the system resumes from sleep.
                StartStreaming();
            }
        }

        protected override void OnRenderCapabilityTierChanged(object sender, EventArgs e)
        {
            Log.Info("Render capability tier changed. Starting streams.");

            StartStreaming();
        }

        private void StartStreaming()
        {
            if (IsInSequence)
            {
                // Reading the property may create the sequence view model if none exists yet.
                foreach (ISequenceItemControlViewModel split in SequenceControlViewModel.SequenceItems)
                {
                    split.StartStreaming();
                }
            }
            else
            {
                foreach (ISplitItemControlViewModel split in splitControlViewModel.SplitItems)
                {
                    split.StartStreaming();
                }
            }
        }

        private void ShowSplit(object parameter)
        {
            // The parameter must be a string holding an integer, such as "3" for a 3x3 grid;
            // anything else leaves the layout unchanged.
            if (int.TryParse(parameter as string, out var numberOfSplits))
            {
                // Leaving sequence first lets SaveConfiguration run, and saving before the size
                // changes stores the old cameras with the old size.
                IsInSequence = false;
                SaveConfiguration();
                currentColumns = currentRows = numberOfSplits;

                // The previous split's selected item is carried into the new grid.
                var parameters = new SplitControlViewModelParameters(fullScreenCommands, currentRows, currentColumns, splitControlViewModel.SelectedItem);
                splitControlViewModel = splitControlProvider(parameters);
                // Refreshes CurrentContent and the Is...Checked states bound to the menus.
                NotifyAllPropertiesChanged();
            }
        }

        private void ToggleShowSequenceMode()
        {
            // Saving happens before the toggle, so only leaving the split stores its layout;
            // leaving the sequence saves nothing.
            SaveConfiguration();
            IsInSequence = !IsInSequence;
            NotifyAllPropertiesChanged();
        }

        private bool CanToggleShowSequenceMode()
        {
            // Leaving sequence is always allowed; entering it needs at least two cells with real
            // cameras, the same rule CurrentContent applies.
            if (IsInSequence)
            {
                return true;
            }

            return splitControlViewModel.SplitItems
                .Count(item => item.Camera is EmptyCamera == false) >= 2;
        }

        private void ToggleStretchMode()
        {
            // The stored setting is flipped first and its new value pushed to whichever content is
            // active.
            videoStretchSetting.Value = !videoStretchSetting.Value;
            if (IsInSequence)
            {
                SequenceControlViewModel.ChangeStretchMode(videoStretchSetting.Value);
            }
            else
            {
                SplitControlViewModel.ChangeStretchMode(videoStretchSetting.Value);
            }
        }

        private void ToggleStreamQuality()
        {
            SaveConfiguration();
            // The displayed choice and the stored setting are flipped separately; OnLoaded copies
            // the setting into IsHighQualitySelected so they start equal.
            IsHighQualitySelected = !IsHighQualitySelected;
            preferHigherQualityVideoSetting.Value = !preferHigherQualityVideoSetting.Value;
            if (IsInSequence)
            {
                SequenceControlViewModel.ChangeStreamQuality();
            }
            else
            {
                SplitControlViewModel.ChangeStreamQuality();
            }
        }

        private void SaveConfiguration()
        {
            // Only split mode is saved; cells whose SelectedCamera is null are left out, while
            // EmptyCamera selections are not filtered here.
            if (!IsInSequence)
            {
                var cameras = splitControlViewModel.SplitItems
                    .Where(item => item.SelectedCamera != null)
                    .Select(item => item.Camera).ToList();

                fullScreenSettingsService.SaveSplitConfiguration(cameras, currentRows, currentColumns);
            }
        }
    }
}
