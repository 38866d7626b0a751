namespace CameraCompanion.Components.Media.Audio
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Input;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Properties;
    using Core.Components.Settings;
    using Services.Components.Playback;

    /// <summary>
    /// Base class for a view model related to the <see cref="VolumeIndicatorControl"/>
    /// </summary>
    public abstract class VolumeIndicatorControlViewModel : ViewModelBase, IVolumeIndicatorControlViewModel
    {
        private readonly IPlaybackService playbackService;
        private readonly IReadWriteSetting<int> volumeSetting;
        private readonly IReadWriteSetting<bool> muteSetting;
        /// <summary>
        /// Holds the unmuted level, which is restored when audio is enabled again.
        /// </summary>
        private int previousVolume;
        /// <summary>
        /// True when the user muted, false when muting was automatic because of a non-1x playback
        /// speed.
        /// </summary>
        private bool manuallyMuted;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeIndicatorControlViewModel"/> class.
        /// </summary>
        /// <param name="playbackService">IPlaybackService instance</param>
        /// <param name="volumeSetting">The volume setting.</param>
        /// <param name="muteSetting">The mute setting.</param>
        protected VolumeIndicatorControlViewModel(IPlaybackService playbackService, IReadWriteSetting<int> volumeSetting, IReadWriteSetting<bool> muteSetting)
        {
            this.playbackService = playbackService;
            this.volumeSetting = volumeSetting;
            this.muteSetting = muteSetting;

            previousVolume = volumeSetting.Value;
            // The Volume setter writes its value to volumeSetting, so starting muted would store
            // 0. The check below puts the saved level back.
            Volume = muteSetting.Value ? 0 : previousVolume;
            if (volumeSetting.Value != previousVolume)
            {
                volumeSetting.Value = previousVolume;
            }

            // This must come after the Volume assignment, because the Volume setter clears
            // IsMuted.
            IsMuted = muteSetting.Value;
            manuallyMuted = muteSetting.Value;
            MuteCommand = new RelayCommand(EnableDisableAudio);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeIndicatorControlViewModel"/> class.
        /// </summary>
        /// <param name="volumeSetting">The volume setting.</param>
        /// <param name="muteSetting">The mute setting.</param>
        protected VolumeIndicatorControlViewModel(IReadWriteSetting<int> volumeSetting, IReadWriteSetting<bool> muteSetting) : this(null, volumeSetting, muteSetting)
        {
        }

        public ICommand MuteCommand
        {
            get { return Get<ICommand>(); } 
            set { Set(value); }
        }

        /// <summary>
        /// Gets or sets the volume.
        /// </summary>
        /// <value>
        /// The volume. Accepts a value between 0 and 100. A number outside this interval will be clipped silently.
        /// </value>
        public int Volume
        {
            get { return Get<int>(); }
            set
            {
                //Note: The ITelvonexMediaViewer.Volume() will resize this value to between 0 and 100 so we shouldn't need to
                //Bind a lower and upper limit here which would cause errors. 
                if (IsMuted)
                {
                    IsMuted = false;
                }

                Set(value);

                // The setting is only written when the value differs, which avoids redundant
                // writes.
                if (volumeSetting.Value != value)
                {
                    volumeSetting.Value = value;
                }

                // Derived properties depend on Volume and IsMuted, so every property is refreshed.
                NotifyAllPropertiesChanged();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="VolumeIndicatorControl"/> is muted.
        /// </summary>
        /// <value>
        ///   <c>true</c> if muted; otherwise, <c>false</c>.
        /// </value>
        public bool IsMuted
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                if (muteSetting.Value != value)
                {
                    muteSetting.Value = IsMuted;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether to enable this control.
        /// The control is disable in playback mode if the speed is not set to 1x
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // Without a playback service, as in live view, the control is always enabled.
                // Otherwise it is enabled only at exactly 1x speed.
                if (playbackService == null)
                {
                    return true;
                }

                return playbackService.SpeedRatio == 1.0;
            }
        }

        /// <summary>
        /// Gets the muted graphics visibility.
        /// The visibility changes according to the <see cref="IsMuted"/> value.
        /// </summary>
        public Visibility MutedGraphicsVisibility
        {
            get
            {
                if (IsMuted)
                {
                    return Visibility.Visible;
                }

                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// Gets the muted graphics visibility.
        /// The visibility changes according to the <see cref="IsMuted"/> value.
        /// </summary>
        public Visibility NotMutedGraphicsVisibility
        {
            get
            {
                if (IsMuted)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the speaker volume graphics size bound by the <see cref="Volume"/>
        /// </summary>
        public double VolumeGraphicsSize
        {
            get
            {
                // the value of 0.5 is to fix a bug when the volume was 0 triangular wave form does not get drawn
                return ((double)Volume / 200) + 0.5;
            }
        }

        /// <summary>
        /// Gets the localized string for the Mute tool tip
        /// </summary>
        public string MuteButtonToolTip
        {
            get
            {
                if (IsMuted)
                {
                    return Resources.VolumeIndicatorControlViewModel_Unmute;
                }
                else
                {
                    return Resources.VolumeIndicatorControlViewModel_Mute;
                }
            }
        }

        /// <summary>
        /// Call when the view model is loaded
        /// </summary>
        public override void OnLoaded()
        {
            base.OnLoaded();
            if (playbackService != null)
            {
                // Must be paired with the unsubscribe in OnUnloaded, or the service's event keeps
                // this view model alive.
                playbackService.SpeedRatioChanged += NotifySpeedRatioUpdated;
            }
        }

        /// <summary>
        /// Call when the view model is unloaded
        /// </summary>
        public override void OnUnloaded()
        {
            base.OnUnloaded();
            if (playbackService != null)
            {
                playbackService.SpeedRatioChanged -= NotifySpeedRatioUpdated;
            }
        }

        /// <summary>
        /// Updates the UI when the speed ratio of the playbackService changes.
        /// Mutes the sound if the playback speed si not set to 1x.
        /// </summary>
        private void NotifySpeedRatioUpdated(object sender, EventArgs e)
        {
            // An automatic mute at non-1x speed is recorded as not manual.
            if (playbackService.SpeedRatio != 1.0 && !IsMuted)
            {
                DisableAudio(false);
            }

            // Audio comes back at 1x only after an automatic mute. For example, if the user mutes,
            // speeds up and returns to 1x, audio stays muted.
            if (playbackService.SpeedRatio == 1.0 && !manuallyMuted && IsMuted)
            {
                EnableAudio();
            }

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Enables or disables audio.
        /// </summary>
        private void EnableDisableAudio()
        {
            if (IsMuted)
            {
                EnableAudio();
            }
            else
            {
                // A mute through the command counts as manual, so a speed change never undoes it.
                DisableAudio(true);
            }

            NotifyAllPropertiesChanged();
        }

        /// <summary>
        /// Enables the audio.
        /// </summary>
        private void EnableAudio()
        {
            Volume = previousVolume;
            IsMuted = false;
            // Clearing this means a later automatic mute can be undone by returning to 1x.
            manuallyMuted = false;
        }

        /// <summary>
        /// Disables audio. Volume is set to zero.
        /// </summary>
        /// <param name="mutedManually">Indicator whether it should be recorded the mute has been performed manually.</param>
        private void DisableAudio(bool mutedManually)
        {
            // The level is saved before it is zeroed, so EnableAudio can restore it.
            previousVolume = Volume;
            Volume = 0;
            // Setting Volume to 0 stored 0 in the setting. This puts back the pre-mute level, and
            // the mute itself is kept by muteSetting.
            volumeSetting.Value = previousVolume;
            // This must follow the Volume assignment, because the Volume setter clears IsMuted.
            IsMuted = true;
            manuallyMuted = mutedManually;
        }
    }
}
