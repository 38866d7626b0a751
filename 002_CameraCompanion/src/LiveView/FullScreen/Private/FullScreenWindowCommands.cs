/*
 * Bundles the commands and state queries that the full-screen window's controls bind to. Each
 * boolean property calls its delegate on every read, so it reports the owner's current state
 * rather than a value captured at construction. Several enabled flags are the negation of the
 * sequence state, so those controls are disabled while a sequence is running.
 */
using System;
using System.Windows.Input;
using Telvonex.Core.Contracts;

namespace CameraCompanion.LiveView.FullScreen.Private
{
    internal class FullScreenWindowCommands
    {
        /// <summary>
        /// These delegates are supplied by the owner, and which of the five split flags is true is
        /// decided entirely by them, not by this class.
        /// </summary>
        private readonly Func<bool> isSingleCameraChecked;
        private readonly Func<bool> isTwoByTwoChecked;
        private readonly Func<bool> isThreeByThreeChecked;
        private readonly Func<bool> isFourByFourChecked;
        private readonly Func<bool> isFiveByFiveChecked;
        private readonly Func<bool> isInSequence;
        private readonly Func<bool> isHighQualitySelected;

        public FullScreenWindowCommands(ICommand showSplitCommand, ICommand exitCommand, ICommand toggleShowSequenceCommand, ICommand changeStretchModeCommand, ICommand changeStreamQualityCommand, Func<bool> isInSequence, Func<bool> isHighQualitySelected, Func<bool> isSingleCameraChecked, Func<bool> isTwoByTwoChecked, Func<bool> isThreeByThreeChecked, Func<bool> isFourByFourChecked, Func<bool> isFiveByFiveChecked)
        {
            // Null is rejected for the split, exit, sequence and stretch commands and for the
            // single, two, three and four by four delegates.
            Parameter.RequiresNotNull(showSplitCommand);
            Parameter.RequiresNotNull(exitCommand);
            Parameter.RequiresNotNull(toggleShowSequenceCommand);
            Parameter.RequiresNotNull(changeStretchModeCommand);
            Parameter.RequiresNotNull(isSingleCameraChecked);
            Parameter.RequiresNotNull(isTwoByTwoChecked);
            Parameter.RequiresNotNull(isThreeByThreeChecked);
            Parameter.RequiresNotNull(isFourByFourChecked);
            ShowSplitCommand = showSplitCommand;
            ExitCommand = exitCommand;
            ToggleShowSequenceCommand = toggleShowSequenceCommand;
            ChangeStretchModeCommand = changeStretchModeCommand;
            ChangeStreamQualityCommand = changeStreamQualityCommand;
            this.isInSequence = isInSequence;
            this.isHighQualitySelected = isHighQualitySelected;
            this.isSingleCameraChecked = isSingleCameraChecked;
            this.isTwoByTwoChecked = isTwoByTwoChecked;
            this.isThreeByThreeChecked = isThreeByThreeChecked;
            this.isFourByFourChecked = isFourByFourChecked;
            this.isFiveByFiveChecked = isFiveByFiveChecked;
        }

        /// <summary>
        /// Gets the show split command.
        /// </summary>
        public ICommand ShowSplitCommand { get; private set; }

        /// <summary>
        /// Gets the exit command.
        /// </summary>
        public ICommand ExitCommand { get; private set; }

        /// <summary>
        /// Gets the toggle show sequence command.
        /// </summary>
        public ICommand ToggleShowSequenceCommand { get; private set; }

        /// <summary>
        /// Gets the change stretch mode command.
        /// </summary>
        public ICommand ChangeStretchModeCommand { get; private set; }

        public ICommand ChangeStreamQualityCommand { get; private set; }

        public bool IsInSequence
        {
            // This is evaluated on each get, and no value is cached here.
            get { return isInSequence(); }
        }

        public bool IsHighQualitySelected { get { return isHighQualitySelected(); } }

        /// <summary>
        /// Selecting a camera, PTZ presets and the single-camera layout are offered only while no
        /// sequence is running, and all three read the same delegate.
        /// </summary>
        public bool IsSelectCameraEnabled { get { return !isInSequence(); } }

        public bool IsPtzPresetsEnabled { get { return !isInSequence(); } }

        public bool IsSingleCameraEnabled { get { return !isInSequence(); } }

        /// <summary>
        /// Each checked flag forwards to its own delegate; this class keeps nothing that makes them
        /// exclusive.
        /// </summary>
        public bool IsSingleCameraChecked { get { return isSingleCameraChecked(); } }

        public bool IsTwoByTwoChecked { get { return isTwoByTwoChecked(); } }

        public bool IsThreeByThreeChecked { get { return isThreeByThreeChecked(); } }

        public bool IsFourByFourChecked { get { return isFourByFourChecked(); } }

        public bool IsFiveByFiveChecked { get { return isFiveByFiveChecked(); } }
    }
}
