/*
 * Shows the live bitrate of one video stream. It filters a shared data-rate stream by its VideoId
 * and turns each byte rate into bits. Nothing is subscribed until OnLoaded runs.
 */
using System;
using System.Reactive.Linq;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class BitrateViewModel: ViewModelBase, IBitrateViewModel
    {
        /// <summary>
        /// CurrentDataRate is multiplied by this, so it is treated as bytes per second.
        /// </summary>
        private const double ByteToBitFactor = 8;

        private readonly VideoId videoId;
        private readonly IObservableDataRate observableDataRate;

        public BitrateViewModel(VideoId videoId, IObservableDataRate observableDataRate)
        {
            this.videoId = videoId;
            this.observableDataRate = observableDataRate;
        }
        
        public double Bitrate
        {
            get { return Get<double>(); }
            private set { Set(value); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            // Sample passes on at most the latest reading per second, which keeps the property
            // from changing on every event.
            observableDataRate
                .Where(dataRate => dataRate.VideoId.Equals(videoId))
                .Sample(TimeSpan.FromSeconds(1))
                .Select(dataRate => dataRate.CurrentDataRate*ByteToBitFactor)
                .Subscribe(bitrate =>
                    {
                        Bitrate = bitrate;
                    });
            // A zero rate bypasses the one-second sample, so the display drops to zero at once.
            observableDataRate
            .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate == 0)
            .Subscribe(bitrate =>
            {
                Bitrate = 0;
            });
        }
    }
}
