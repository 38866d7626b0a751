/*
 * Holds the frame rate choice for one stream, where 0 stands for an unlimited rate. The view edits
 * SelectedFrameRate or ticks IsMaxFrameRate, and GetFrameRate turns that pair back into the single
 * stored value.
 */
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras.VideoSettings.Private.FrameRates
{
    internal class FrameRateViewModel : ViewModelBase, IFrameRateViewModel
    {
        protected const int UnlimitedFrameRateValue = 0;

        public FrameRateViewModel(FrameRateViewModelParameters frameRateViewModelParameters)
        {
            // An initial 0 means unlimited, so the control is prefilled with the default rate and
            // the max flag is set. SelectedFrameRate is assigned first because setting
            // IsMaxFrameRate writes it out again.
            SelectedFrameRate = frameRateViewModelParameters.InitialFrameRate == UnlimitedFrameRateValue
                               ? frameRateViewModelParameters.DefaultFrameRate
                               : frameRateViewModelParameters.InitialFrameRate;
            IsMaxFrameRate = frameRateViewModelParameters.InitialFrameRate == UnlimitedFrameRateValue;
        }

        public bool IsMaxFrameRate
        {
            get { return Get<bool>(nameof(IsMaxFrameRate)); }
            set
            {
                Set(value, nameof(IsMaxFrameRate));
                // The numeric control is disabled while the maximum is chosen.
                IsFrameRateControlEnabled = !value;

                NotifySelectedFrameRate();
            }
        }

        public bool IsFrameRateControlEnabled
        {
            get { return Get<bool>(nameof(IsFrameRateControlEnabled)); }
            private set { Set(value, nameof(IsFrameRateControlEnabled)); }
        }

        public int SelectedFrameRate
        {
            get { return Get<int>(nameof(SelectedFrameRate)); }
            set { Set(value, nameof(SelectedFrameRate)); }
        }

        public int GetFrameRate()
        {
            return IsMaxFrameRate ? UnlimitedFrameRateValue : SelectedFrameRate;
        }

        private void NotifySelectedFrameRate()
        {
            // Writing 0 and then the saved value gives the property two assignments so that
            // bindings read it again.
            var tmp = SelectedFrameRate;
            SelectedFrameRate = 0;
            SelectedFrameRate = tmp;
        }
    }
}
