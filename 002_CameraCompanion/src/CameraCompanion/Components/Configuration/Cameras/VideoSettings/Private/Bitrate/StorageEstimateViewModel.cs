/*
 * Turns the live data rate of one video stream into an estimate of the storage used per day, in
 * kilobytes. OnLoaded filters the shared data-rate stream by video id, samples it at the period
 * given by the injected time provider and feeds each sample to CalculateEstimatedStoragePerDay.
 */
using System;
using System.Reactive.Linq;
using Telvonex.UI.Mvvm;
using Services.Components.StreamingSessions;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.Bitrate
{
    internal class StorageEstimateViewModel : ViewModelBase, IStorageEstimateViewModel
    {
        /// <summary>
        /// 86,400, so the rate is treated as a per-second amount.
        /// </summary>
        private const double SecondsPerDay = 1.0 * 60 * 60 * 24;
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
            get { return Get<double>(nameof(EstimatedStoragePerDayInKilobytes)); }
            private set { Set(value, nameof(EstimatedStoragePerDayInKilobytes)); }
        }


        public override void OnLoaded()
        {
            base.OnLoaded();

            observableDataRate
                .Where(dataRate => dataRate.VideoId.Equals(videoId))
                .Sample(storageSampleTimeProvider.SampleTime)
                .Select(dataRate => dataRate.CurrentDataRate)
                .Subscribe(CalculateEstimatedStoragePerDay);

            // Unsampled, so a zero rate clears the estimate at once.
            observableDataRate
                .Where(dataRate => dataRate.VideoId.Equals(videoId) && dataRate.CurrentDataRate == 0)
                .Subscribe(datarate => { EstimatedStoragePerDayInKilobytes = 0; });
        }

        private void CalculateEstimatedStoragePerDay(double bitrateInBytes)
        {
            // E.g. 125,000 per second times 86,400 is 10,800,000,000, which divided by 1024 gives
            // 10,546,875 kilobytes.
            var estimatedStoragePerDayInBytes = bitrateInBytes * SecondsPerDay;
            var estimatedStoragePerDayInKilobytes = estimatedStoragePerDayInBytes / 1024;
            EstimatedStoragePerDayInKilobytes = estimatedStoragePerDayInKilobytes;
        }
    }
}
