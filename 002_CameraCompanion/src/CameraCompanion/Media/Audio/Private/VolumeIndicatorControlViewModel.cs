using System;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using Common.Settings;
using CameraCompanion.Properties;
using CameraCompanion.Recordings.Playback;

namespace CameraCompanion.Media.Audio
{
    /// <summary>   A base layer for volume indicator viewmodels. </summary>
    internal abstract class VolumeIndicatorControlViewModel : ViewModelBase, IVolumeIndicatorControlViewModel
    {
        private readonly IPlaybackService playbackService;
        private readonly IReadWriteSetting<int> volumeSetting;
        private readonly IReadWriteSetting<bool> muteSetting;
        /// <summary>
        /// previousVolume is the level restored on unmute, and the value kept in volumeSetting
        /// while muted. manuallyMuted separates a user mute, which survives speed changes, from the
        /// automatic mute applied at speeds other than 1.0.
        /// </summary>
        private int previousVolume;
        /// <summary>   True if manually muted. </summary>
        private bool manuallyMuted;

        /// <summary>
        /// Initializes a new instance of the VolumeIndicatorControlViewModel. 
        /// </summary>
        /// <param name="playbackService">  The playback service to check the speed ratio in order to enable/disable audio when playing with a different speed ratio than 1.0. </param>
        /// <param name="volumeSetting">    The volume setting. </param>
        /// <param name="muteSetting">      The mute setting. </param>
        protected VolumeIndicatorControlViewModel(IPlaybackService playbackService, IReadWriteSetting<int> volumeSetting, IReadWriteSetting<bool> muteSetting)
        {
            this.playbackService = playbackService;
            this.volumeSetting = volumeSetting;
            this.muteSetting = muteSetting;

            this.previousVolume = volumeSetting.Value;
            // For a muted start, the Volume setter also writes 0 into volumeSetting. The next
            // lines put the stored level back.
            this.Volume = muteSetting.Value ? 0 : this.previousVolume;
            if (this.volumeSetting.Value != this.previousVolume)
            {
                this.volumeSetting.Value = this.previousVolume;
            }

            // IsMuted must be set after Volume, because the Volume setter clears IsMuted.
            this.IsMuted = muteSetting.Value;
            this.manuallyMuted = muteSetting.Value;

            this.MuteCommand = new RelayCommand(this.EnableDisableAudio);
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="VolumeIndicatorControlViewModel" /> class without playback service for stream lock.
        /// </summary>
        /// <param name="volumeSetting">The volume setting.</param>
        /// <param name="muteSetting">The mute setting.</param>
        protected VolumeIndicatorControlViewModel(IReadWriteSetting<int> volumeSetting, IReadWriteSetting<bool> muteSetting)
            : this(null, volumeSetting, muteSetting)
        {
        }

        #region Public Properties

        /// <summary>   Gets or sets the mute command. </summary>
        /// <value> The mute command. </value>
        public ICommand MuteCommand
        {
            get
            {
                return this.Get<ICommand>();
            }

            set
            {
                this.Set(value);
            }
        }

        /// <summary>   Gets or sets the volume. </summary>
        /// <value> The volume. </value>
        public int Volume
        {
            get
            {
                return this.Get<int>();
            }

            set
            {
                // Any volume assignment unmutes, including 0. Callers that mute must set IsMuted
                // after Volume.
                if (this.IsMuted)
                {
                    this.IsMuted = false;
                }

                this.Set(value);

                if (this.volumeSetting.Value != value)
                {
                    this.volumeSetting.Value = value;
                }

                // VolumeGraphicsSize, the visibilities and the tooltip all derive from Volume and
                // IsMuted.
                this.NotifyAllPropertiesChanged();
            }
        }

        /// <summary>   Gets or sets a value indicating whether the volume is muted or not. </summary>
        /// <value> True if this IVolumeIndicatorControlViewModel is muted, false if not. </value>
        public bool IsMuted
        {
            get
            {
                return this.Get<bool>();
            }

            set
            {
                this.Set(value);

                if (this.muteSetting.Value != value)
                {
                    this.muteSetting.Value = this.IsMuted;
                }
            }
        }

        /// <summary>   Gets a value indicating whether this volume control is enabled. </summary>
        /// <value> True if this IVolumeControlViewModel is enabled, false if not. </value>
        public bool IsEnabled
        {
            get
            {
                // This is an exact comparison: any speed other than 1.0 disables the control.
                // Without a playback service it is always enabled.
                return this.playbackService == null || this.playbackService.SpeedRatio == 1.0;
            }
        }

        /// <summary>   Gets the audio muted graphics visibility. </summary>
        /// <value> The audio muted graphics visibility. </value>
        public Visibility MutedGraphicsVisibility
        {
            get
            {
                return this.IsMuted ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>   Gets the audio not muted graphics visibility. </summary>
        /// <value> The audio not muted graphics visibility. </value>
        public Visibility NotMutedGraphicsVisibility
        {
            get
            {
                return this.IsMuted ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>   Gets the size of the volume graphics. </summary>
        /// <value> The size of the volume graphics. </value>
        public double VolumeGraphicsSize
        {
            get
            {
                // Maps volume to a scale factor: 0 gives 0.5, 50 gives 0.75, 100 gives 1.0.
                return this.Volume / 200.0 + 0.5;
            }
        }

        /// <summary>   Gets the mute button tool tip. </summary>
        /// <value> The mute button tool tip. </value>
        public string MuteButtonToolTip
        {
            get
            {
                return this.IsMuted ? Resources.VolumeIndicatorControlViewModel_Unmute : Resources.VolumeIndicatorControlViewModel_Mute;
            }
        }
        #endregion

        #region Methods

        /// <summary>   Hooks the speed ratio changed event. </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();

            if (this.playbackService != null)
            {
                // Paired with OnUnloaded, so speed changes are only handled while the view is
                // loaded.
                this.playbackService.SpeedRatioChanged += this.NotifySpeedRatioUpdated;
            }
        }

        /// <summary>   Release the hook for the speed ratio changed event. </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();

            if (this.playbackService != null)
            {
                this.playbackService.SpeedRatioChanged -= this.NotifySpeedRatioUpdated;
            }
        }

        /// <summary>   Event handler. Invoked when the notify speed ratio updated. </summary>
        ///
        /// <param name="sender">   The sender. </param>
        /// <param name="e">        Event information. </param>
        private void NotifySpeedRatioUpdated(object sender, EventArgs e)
        {
            // An automatic mute is not marked manual, so the next check can undo it when speed
            // returns to 1.0. A user's own mute stays.
            if (this.playbackService.SpeedRatio != 1.0 && !this.IsMuted)
            {
                this.DisableAudio(false);
            }

            if (this.playbackService.SpeedRatio == 1.0 && !this.manuallyMuted && this.IsMuted)
            {
                this.EnableAudio();
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>   Enables the disable audio. </summary>
        private void EnableDisableAudio()
        {
            if (this.IsMuted)
            {
                this.EnableAudio();
            }
            else
            {
                this.DisableAudio(true);
            }

            this.NotifyAllPropertiesChanged();
        }

        /// <summary>   Enables the audio. </summary>
        private void EnableAudio()
        {
            // Restores the level saved by DisableAudio.
            this.Volume = this.previousVolume;
            this.IsMuted = false;
            this.manuallyMuted = false;
        }

        /// <summary>
        /// Disables the audio. 
        /// </summary>
        /// <param name="mutedManually">    True to manually muted. </param>
        private void DisableAudio(bool mutedManually)
        {
            // Order matters. Save the level, then zero it (which also writes 0 to the setting),
            // then put the saved level back into the setting so the persisted volume survives
            // muting. Set IsMuted last because the Volume setter clears it.
            this.previousVolume = this.Volume;
            this.Volume = 0;
            this.volumeSetting.Value = this.previousVolume;
            this.IsMuted = true;
            this.manuallyMuted = mutedManually;
        }
        #endregion
    }
}
