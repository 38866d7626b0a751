/*
 * Holds a frame-rate choice in which 0 means unlimited. When IsMaxFrameRate is set, it disables
 * the numeric control and makes GetFrameRate return 0. When it is cleared, SelectedFrameRate is
 * used again, so the chosen number survives toggling.
 */
using Telvonex.UI.Mvvm;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Settings.Private.FrameRate
{
    internal class FrameRateViewModel : ViewModelBase, IFrameRateViewModel
    {
        protected const int UnlimitedFrameRateValue = 0;
        
        public FrameRateViewModel(FrameRateViewModelParameters frameRateViewModelParameters)
        {
            // For example, an initial 0 with a default of 15 selects 15 and turns on max mode.
            // SelectedFrameRate is assigned first, so the IsMaxFrameRate setter's notify step
            // restores 15, not 0.
            SelectedFrameRate = frameRateViewModelParameters.InitialFrameRate == UnlimitedFrameRateValue
                ? frameRateViewModelParameters.DefaultFrameRate
                : frameRateViewModelParameters.InitialFrameRate;
            IsMaxFrameRate = frameRateViewModelParameters.InitialFrameRate == UnlimitedFrameRateValue;
        }

        public bool IsMaxFrameRate
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                IsFrameRateControlEnabled = !value;
                NotifySelectedFrameRate();
            }
        }

        public bool IsFrameRateControlEnabled
        {
            get { return Get<bool>(); }
            private set { Set(value); }
        }

        public int SelectedFrameRate
        {
            get { return Get<int>(); }
            set { Set(value); }
        }

        public int GetFrameRate()
        {
            return IsMaxFrameRate ? UnlimitedFrameRateValue : SelectedFrameRate;
        }

        /// <summary>
        /// Writes 0 and then the saved value, so SelectedFrameRate is set twice with differing
        /// values and ends where it began. If the saved value is itself 0, both writes are 0.
        /// </summary>
        private void NotifySelectedFrameRate()
        {
            int temp = SelectedFrameRate;

            SelectedFrameRate = UnlimitedFrameRateValue;

            SelectedFrameRate = temp;
        }
    }
}
