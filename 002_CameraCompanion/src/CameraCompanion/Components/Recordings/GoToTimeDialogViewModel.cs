/*
 * Dialog that lets the user type a time of day and moves the playback clock to it. It is prefilled
 * with the clock's current local time. The validator's format list is shared with the parser, so
 * any text that passes validation can also be parsed in OnOk. Only the time of day is taken from
 * the input; the date stays that of the current position.
 */
using System;
using System.Globalization;
using System.Linq;
using Telvonex.Core.Logging;
using CameraCompanion.Base.ViewModel;
using CameraCompanion.Components.Help;
using CameraCompanion.Controls;
using Services.Components.Playback;

namespace CameraCompanion.Components.Recordings
{
    public class GoToTimeDialogViewModel : HelpEnabledDialogViewModelBase, IGoToTimeDialogViewModel
    {
        private readonly IClockService clockService;
        private readonly string[] supportedFormats;

        public GoToTimeDialogViewModel(IClockService clockService, IHelpService helpService)
            : base(HelpId.PlaybackWorkspace, helpService)
        {
            this.clockService = clockService;
            var timeFormat = new GoToTimeValidationRule();
            supportedFormats = timeFormat.SupportedFormats.ToArray();
            // Binds the validation rule to TimeText, so invalid input is flagged with the rule's
            // error message.
            this.RegisterValidators(() => TimeText, timeFormat);
        }

        public string TimeText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();
            TimeText = clockService.Position.ToLocalTime().ToLongTimeString();
        }

        protected override bool OnOk()
        {
            DateTime parsedTime;
            // NoCurrentDateDefault leaves the parsed date at the minimum date, which is harmless
            // because only TimeOfDay is used below.
            if (DateTime.TryParseExact(TimeText, supportedFormats, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out parsedTime))
            {
                Log.Info("ControlEvent - Go to time {0}", TimeText);
                var oldPositionLocalDateTime = clockService.Position.ToLocalTime();
                var oldPositionLocalDay = oldPositionLocalDateTime.Date;
                // For example, a current position of 14:30 local and input "09:15" give 09:15
                // local on the same day. That value is converted back to UTC for the clock.
                var newPositionLocalDateTime = oldPositionLocalDay + parsedTime.TimeOfDay;
                clockService.MoveToPosition(newPositionLocalDateTime.ToUniversalTime());
                return true;
            }
            // Unparseable text returns false without moving the clock.
            return false;
        }
    }
}
