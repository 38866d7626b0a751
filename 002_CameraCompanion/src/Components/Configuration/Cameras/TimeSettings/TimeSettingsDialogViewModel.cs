using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;
using CameraCompanion.Common.UI.ValidationRules;

namespace CameraCompanion.Components.Configuration.Cameras.TimeSettings
{
    /// <summary>
    /// The time settings dialog: the cameras take their time from the program's default NTP server or from a custom one.
    /// </summary>
    internal class TimeSettingsDialogViewModel : ExtendedDialogViewModelBase, ITimeSettingsDialogViewModel
    {
        private readonly NtpAddressValidator ntpAddressValidator = new NtpAddressValidator();

        public TimeSettingsDialogViewModel()
        {
            IsDefaultNtp = true;
        }

        public ICommand SetTimeCommand
        {
            get { return OkCommand; }
        }

        public bool IsDefaultNtp
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                OnPropertiesChanged(() => WarningVisibility);
            }
        }

        public bool IsCustomNtp
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                OnPropertiesChanged(() => WarningVisibility);
            }
        }

        public bool IsAllSameCustomNtp
        {
            get { return Get<bool>(); }
            set
            {
                Set(value);
                OnPropertiesChanged(() => WarningVisibility);
            }
        }

        public string CustomNtpAddress
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The warning shows while the cameras do not all take their time from the same server.
        /// </summary>
        public Visibility WarningVisibility
        {
            get { return IsDefaultNtp || (IsCustomNtp && IsAllSameCustomNtp) ? Visibility.Collapsed : Visibility.Visible; }
        }

        protected override bool OnOk()
        {
            return IsDefaultNtp || ntpAddressValidator.Validate(CustomNtpAddress);
        }
    }
}
