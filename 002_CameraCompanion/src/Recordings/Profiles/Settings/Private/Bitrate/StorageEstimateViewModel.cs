/*
 * Estimates how much storage one video stream fills per day from its current byte rate. Readings
 * are filtered by VideoId and sampled at the interval given by IStorageSampleTimeProvider. A zero
 * rate clears the estimate immediately. Nothing is subscribed until OnLoaded runs.
 */
using System;
using System.Reactive.Linq;
using Telvonex.UI.Mvvm;
using CameraCompanion.Media.StreamingSessions;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.Bitrate
{
    internal class StorageEstimateViewModel: ViewModelBase, IStorageEstimateViewModel
    {
        private const double SecondsPerDay = 86400;
        /// <summary>
        /// The divisor is 1024, so the resulting kilobytes are 1024-byte units.
        /// </summary>
        private const double ByteConvertFactor = 1024;
        
        private readonly VideoId videoId;
        private readonly IObservableDataRate observableDataRate;
        private readonly IStorageSampleTimeProvider storageSampleTimeProvider;

        public StorageEstimateViewModel(VideoId videoId, IObservableDataRate observableDataRate, IStorageSampleTimeProvider storageSampleTimeProvider)
        {
            this.videoId = videoId;
            this.observableDataRate = observableDataRate;
            this.storageSampleTimeProvider = storageSampleTimeProvider;
        }

        public double EstimatedStoragePerDayInKilobytes
        {
            get { return Get<double>(); }
            private set { Set(value); }
        }
        
        public override void OnLoaded()
        {
            base.OnLoaded();

            observableDataRate
            .Where(dataRate => dataRate.VideoId.Equals(videoId))
            .Sample(storageSampleTimeProvider.SampleTime)
            .Select((dataRate => dataRate.CurrentDataRate))
            .Subscribe(CalculateEstimatedStoragePerDay);

            // Zero readings skip the sampling delay, so the estimate resets as soon as the stream
            // reports no data.
            observableDataRate
            .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate == 0)
            .Subscribe(datarate => EstimatedStoragePerDayInKilobytes = 0);
        }
        
        private void CalculateEstimatedStoragePerDay(double bitrateInBytes)
        {
            // For example, 125,000 bytes per second times 86,400 is 10,800,000,000 bytes, and
            // dividing by 1024 gives 10,546,875 KB per day.
            var kilobytesPerDay = (bitrateInBytes * SecondsPerDay) / ByteConvertFactor;
            EstimatedStoragePerDayInKilobytes = kilobytesPerDay;
        }       
    }
}
