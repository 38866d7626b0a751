/*
 * Runs a full-screen camera sequence that shows the layout's cameras one at a time in rotation. A
 * linked list holds one item per non-empty camera. Two display slots alternate on each timer tick:
 * while one slot is visible, the other is loaded with the next camera, so switching only flips a
 * flag. Loading builds the list and starts the rotation. A stream quality change rebuilds the list
 * and resumes from the camera on screen. Unloading stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Cameras;
using CameraCompanion.LiveView.FullScreen.Private;
using CameraCompanion.LiveView.FullScreen.Sequence.Private;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.LiveView.FullScreen.Sequence
{
    /// <summary>
    /// Carries the commands and grid size; both dimensions must be at least 2, so a single-cell
    /// layout is rejected.
    /// </summary>
    internal class SequenceControlViewModelParameters
    {
        public SequenceControlViewModelParameters(SequenceWindowCommands sequenceWindowCommands, int rows, int columns)
        {
            Parameter.RequiresNotNull(sequenceWindowCommands);
            Parameter.Requires(rows > 1, "rows cannot be less than 2");
            Parameter.Requires(columns > 1, "columns cannot be less than 2");
            SequenceWindowCommands = sequenceWindowCommands;
            Rows = rows;
            Columns = columns;
        }

        public SequenceWindowCommands SequenceWindowCommands { get; set; }
        public int Rows { get; set; }
        public int Columns { get; set; }
    }

    /// <summary>
    /// Gathers the window commands and layout state that each sequence item needs. The flags are
    /// delegates, so every read reflects the current state rather than the state at construction.
    /// </summary>
    internal class SequenceWindowCommands
    {
        private readonly Func<bool> isLowResolutionMode;
        private readonly Func<bool> isTwoByTwoChecked;
        private readonly Func<bool> isThreeByThreeChecked;
        private readonly Func<bool> isFourByFourChecked;
        private readonly Func<bool> isFiveByFiveChecked;

        public SequenceWindowCommands(ICommand showSplitCommand,
            ICommand exitCommand,
            ICommand toggleShowSequenceCommand,
            ICommand changeStretchModeCommand,
            ICommand changeStreamQualityCommand,
            Func<bool> isLowResolutionMode,
            Func<bool> isTwoByTwoChecked,
            Func<bool> isThreeByThreeChecked,
            Func<bool> isFourByFourChecked,
            Func<bool> isFiveByFiveChecked)
        {
            Parameter.RequiresNotNull(showSplitCommand);
            Parameter.RequiresNotNull(exitCommand);
            Parameter.RequiresNotNull(toggleShowSequenceCommand);
            Parameter.RequiresNotNull(changeStretchModeCommand);
            Parameter.RequiresNotNull(isTwoByTwoChecked);
            Parameter.RequiresNotNull(isThreeByThreeChecked);
            Parameter.RequiresNotNull(isFourByFourChecked);
            ShowSplitCommand = showSplitCommand;
            ExitCommand = exitCommand;
            ToggleShowSequenceCommand = toggleShowSequenceCommand;
            ChangeStretchModeCommand = changeStretchModeCommand;
            ChangeStreamQualityCommand = changeStreamQualityCommand;
            this.isLowResolutionMode = isLowResolutionMode;
            this.isTwoByTwoChecked = isTwoByTwoChecked;
            this.isThreeByThreeChecked = isThreeByThreeChecked;
            this.isFourByFourChecked = isFourByFourChecked;
            this.isFiveByFiveChecked = isFiveByFiveChecked;
        }

        public ICommand ShowSplitCommand { get; private set; }
        public ICommand ExitCommand { get; private set; }
        public ICommand ToggleShowSequenceCommand { get; private set; }
        public ICommand ChangeStretchModeCommand { get; private set; }
        public ICommand ChangeStreamQualityCommand { get; private set; }
        public bool IsLowResolutionMode => isLowResolutionMode();
        public bool IsTwoByTwoChecked => isTwoByTwoChecked();
        public bool IsThreeByThreeChecked => isThreeByThreeChecked();
        public bool IsFourByFourChecked => isFourByFourChecked();
        public bool IsFiveByFiveChecked => isFiveByFiveChecked();
    }

    /// <summary>
    /// Sequence control view model.
    /// Runs sequence for the given selection of cameras.
    /// </summary>
    internal class SequenceControlViewModel : ViewModelBase, ISequenceControlViewModel
    {
        /// <summary>
        /// Builds a timer that calls the given action on each tick.
        /// </summary>
        private readonly Func<Action, ISequenceTimer> sequenceTimerProvider;
 		private readonly LinkedList<ISequenceItemControlViewModel> sequenceItems = new LinkedList<ISequenceItemControlViewModel>();
        private readonly Func<SequenceItemParameters, ISequenceItemControlViewModel> sequenceItemProvider;
        private readonly int rows;
        private readonly int columns;
        private readonly SequenceWindowCommands sequenceWindowCommands;
        private readonly IFullScreenSettingsService fullScreenSettingsService;
        private readonly IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting;
        private ISequenceTimer sequenceTimer;
        /// <summary>
        /// Cursor into the list pointing at the item most recently loaded into a slot, not
        /// necessarily the one visible.
        /// </summary>
        private LinkedListNode<ISequenceItemControlViewModel> sequenceItem;

        public SequenceControlViewModel(SequenceControlViewModelParameters parameters,
            Func<SequenceItemParameters, ISequenceItemControlViewModel> sequenceItemProvider,
            IFullScreenSettingsService fullScreenSettingsService,
            IPreferHigherQualityVideoSetting preferHigherQualityVideoSetting,
            Func<Action, ISequenceTimer> sequenceTimerProvider)
        {
            Parameter.RequiresNotNull(parameters);
            this.sequenceItemProvider = sequenceItemProvider;
            this.fullScreenSettingsService = fullScreenSettingsService;
            this.preferHigherQualityVideoSetting = preferHigherQualityVideoSetting;
            this.sequenceTimerProvider = sequenceTimerProvider;
            sequenceWindowCommands = parameters.SequenceWindowCommands;
            rows = parameters.Rows;
            columns = parameters.Columns;
        }

        public IEnumerable<ISequenceItemControlViewModel> SequenceItems => sequenceItems;

        public ISequenceItemControlViewModel FirstSequenceItem
        {
            get { return Get<ISequenceItemControlViewModel>(); }
            private set { Set(value); }
        }

        public ISequenceItemControlViewModel SecondSequenceItem
        {
            get { return Get<ISequenceItemControlViewModel>(); }
            private set { Set(value); }
        }

        public bool IsShowingFirstSequenceItem
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        /// <summary>
        /// The item in the visible slot.
        /// </summary>
        private ISequenceItemControlViewModel CurrentItem
            => IsShowingFirstSequenceItem ? FirstSequenceItem : SecondSequenceItem;

        /// <summary>
        /// Sets the stretch mode on both slots and on every listed item, so items that rotate in
        /// later keep the same mode.
        /// </summary>
        public void ChangeStretchMode(bool isStretching)
        {
            FirstSequenceItem.IsStretchingVideo = isStretching;
            SecondSequenceItem.IsStretchingVideo = isStretching;

            foreach (var sequenceItem in SequenceItems)
            {
                sequenceItem.IsStretchingVideo = isStretching;
            }
        }

        /// <summary>
        /// Rebuilds the items so each one picks up the current quality setting, then restarts the
        /// rotation at the camera on screen.
        /// </summary>
        public void ChangeStreamQuality()
        {
            StopTimer();
            var currentCamera = CurrentItem;

            CreateSequenceItems();

            // Get a matching CurrentItem from new list
            var newSequenceItem = SequenceItems.First(item => item.CameraId == currentCamera.CameraId);
            var newStart = sequenceItems.Find(newSequenceItem);
            InitSequence(newStart);
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            CreateSequenceItems();
            InitSequence();
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            StopTimer();
        }

        /// <summary>
        /// Replaces the list with one item per camera in the rows-by-columns layout, skipping empty
        /// cells. Every item gets the quality read here.
        /// </summary>
        private void CreateSequenceItems()
        {
            Log.Debug("Create sequence items for the sequence, rows:{0}, columns:{1}", rows, columns);
            sequenceItems.Clear();
            foreach (var camera in fullScreenSettingsService.GetCameras(rows, columns).Where(c => !(c is EmptyCamera)))
            {
                sequenceItems.AddLast(sequenceItemProvider(
                    new SequenceItemParameters(GetStreamProfileQuality(), sequenceWindowCommands, camera)));
            }
        }

        /// <summary>
        /// Fills both slots and starts a new timer. The list must hold at least one item, because
        /// its first node is dereferenced. Example with A, B, C: First = A, cursor moves to B,
        /// Second = B, and A is shown.
        /// </summary>
        private void InitSequence(LinkedListNode<ISequenceItemControlViewModel> firstItem = null)
        {
            StopTimer();
            sequenceItem = firstItem ?? sequenceItems.First;
            FirstSequenceItem = sequenceItem.Value;
            // Wraps to the head, so with a single camera both slots hold the same item.
            sequenceItem = sequenceItem.Next ?? sequenceItem.List.First;
            SecondSequenceItem = sequenceItem.Value;
            IsShowingFirstSequenceItem = true;
            StartTimer();
        }

        /// <summary>
        /// Stops the current timer but keeps the reference. StartTimer replaces it with a new one.
        /// </summary>
        private void StopTimer()
        {
            if (sequenceTimer != null)
            {
                sequenceTimer.Stop();
            }
        }

        private void StartTimer()
        {
            sequenceTimer = sequenceTimerProvider(SwitchSequenceItem);
            sequenceTimer.Start();
        }

        /// <summary>
        /// On each tick, flips the visible slot and loads the next camera into the slot just
        /// hidden. Continuing A, B, C: B is shown and First gets C; on the next tick C is shown and
        /// Second gets A.
        /// </summary>
        private void SwitchSequenceItem()
        {
            // Skips the tick while either slot has its context menu open, so the menu's item stays
            // on screen.
            if (FirstSequenceItem.IsContextMenuOpen || SecondSequenceItem.IsContextMenuOpen)
            {
                return;
            }

            IsShowingFirstSequenceItem = !IsShowingFirstSequenceItem;
            // Advances the cyclic cursor, wrapping from the tail to the head.
            sequenceItem = sequenceItem.Next ?? sequenceItem.List.First;

            // The slot that is now hidden receives the next item.
            if (IsShowingFirstSequenceItem)
            {
                SecondSequenceItem = sequenceItem.Value;
            }
            else
            {
                FirstSequenceItem = sequenceItem.Value;
            }
        }

        /// <summary>
        /// Maps the boolean setting to High or Low quality.
        /// </summary>
        private StreamProfileQuality GetStreamProfileQuality()
        {
            return preferHigherQualityVideoSetting.Value ? StreamProfileQuality.High : StreamProfileQuality.Low;
        }
    }
}
