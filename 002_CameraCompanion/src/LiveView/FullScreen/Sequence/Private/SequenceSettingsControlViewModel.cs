/*
 * Binds the sequence item duration to the settings view, reading and writing the injected setting
 * on every access with no local copy. It also supplies the localized label text for the sequence
 * speed option.
 */
using Telvonex.UI.Mvvm;

using CameraCompanion.Properties;

namespace CameraCompanion.LiveView.FullScreen.Sequence.Private
{
    internal class SequenceSettingsControlViewModel : ViewModelBase
    {
        private readonly ISequenceItemDurationSetting sequenceItemDurationSetting;

        public SequenceSettingsControlViewModel(ISequenceItemDurationSetting sequenceItemDurationSetting)
        {
            this.sequenceItemDurationSetting = sequenceItemDurationSetting;
        }

        public int SequenceItemDuration
        {
            get { return sequenceItemDurationSetting.Value; }
            set { sequenceItemDurationSetting.Value = value; }
        }

        public static string SequenceSpeedMessage => Resources.CustomizeControlViewModel_SequenceSpeed;
    }
}
