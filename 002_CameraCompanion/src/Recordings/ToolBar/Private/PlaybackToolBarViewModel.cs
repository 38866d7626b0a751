/*
 * Binds the playback tool bar to the playback service. The commands call the service directly,
 * play/pause picks its action from the current state, and the speed is shown as a slider position.
 * Any change of state or speed in the service raises change notifications for all properties, so
 * the view reads them again.
 */
using System;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Recordings.ToolBar.Private
{
    /// <summary>
    /// The playback tool bar of the recordings workspace: play and pause, the next and previous recording, jump forward
    /// and backward, and the speed slider. The slider's positions are whole steps, each doubling the speed, from a
    /// quarter of the normal speed to 32 times; <see cref="DefaultSpeedRatio"/> is the position of the normal speed.
    /// </summary>
    internal class PlaybackToolBarViewModel : ViewModelBase, IPlaybackToolBarViewModel
    {
        /// <summary>
        /// Position 2 is the normal speed, 1; each step up doubles the speed and each step down
        /// halves it.
        /// </summary>
        private const int NormalSpeedPosition = 2;
        /// <summary>
        /// Positions 0 to 7 give speeds from 0.25 (2 to the power -2) to 32 (2 to the power 5).
        /// </summary>
        private const int MaximumSpeedPosition = 7;

        private readonly IPlaybackService playbackService;

        public PlaybackToolBarViewModel(IPlaybackService playbackService)
        {
            this.playbackService = playbackService;

            PlayPauseCommand = new RelayCommand(PlayPause);
            NextRecordingCommand = new RelayCommand(playbackService.NextRecording);
            PreviousRecordingCommand = new RelayCommand(playbackService.PreviousRecording);
            JumpForwardCommand = new RelayCommand(playbackService.JumpForward);
            JumpBackwardCommand = new RelayCommand(playbackService.JumpBackward);

            playbackService.CurrentStateChanged += PlaybackServiceChanged;
            playbackService.SpeedRatioChanged += PlaybackServiceChanged;
        }

        public bool IsPlaying
        {
            get { return playbackService.CurrentState == PlaybackState.Playing; }
        }

        public int DefaultSpeedRatio
        {
            get { return NormalSpeedPosition; }
        }

        public ICommand PlayPauseCommand { get; private set; }

        public ICommand NextRecordingCommand { get; private set; }

        public ICommand PreviousRecordingCommand { get; private set; }

        public ICommand JumpForwardCommand { get; private set; }

        public ICommand JumpBackwardCommand { get; private set; }

        public int SpeedRatio
        {
            // Converts the ratio back through its base-2 logarithm, rounded: ratio 4 gives 2 + 2 =
            // 4. A ratio between steps goes to the nearest position: 3 has a logarithm of about
            // 1.58, so it gives 4.
            get { return NormalSpeedPosition + (int)Math.Round(Math.Log(playbackService.SpeedRatio, 2)); }
            set
            {
                // Out-of-range positions are clamped, so -1 gives 0.25 and 9 gives 32.
                int position = Math.Max(0, Math.Min(MaximumSpeedPosition, value));
                double speedRatio = Math.Pow(2, position - NormalSpeedPosition);
                // Setting the speed it already has neither logs nor reaches the service.
                if (speedRatio != playbackService.SpeedRatio)
                {
                    Log.Info("ControlEvent - Playback speed set to {0}", speedRatio);
                    playbackService.SpeedRatio = speedRatio;
                }
            }
        }

        private void PlayPause()
        {
            // Any state other than Playing makes the command play.
            if (IsPlaying)
            {
                Log.Info("ControlEvent - Pause");
                playbackService.Pause();
            }
            else
            {
                Log.Info("ControlEvent - Play");
                playbackService.Play();
            }
        }

        private void PlaybackServiceChanged(object sender, EventArgs e)
        {
            NotifyAllPropertiesChanged();
        }
    }
}
