/*
 * Lets the user type a clock time and moves playback there. On load the text is filled with the
 * current playback position as a local long time string. The shared rule validates the text as it
 * is edited. OK parses it with the same formats and moves the clock service to that time of day on
 * the current local date, converted back to UTC.
 */
namespace CameraCompanion.Recordings.Timeline.Private.GoToTime.Private
{
    using System;
    using System.Globalization;
    using System.Linq;

    using Telvonex.UI.Mvvm.Validation;

    using global::Common.Help;

    using CameraCompanion.Recordings.Playback;

    internal class GoToTimeDialogViewModel : HelpEnabledDialogViewModelBase, IGoToTimeDialogViewModel
    {
        private readonly IClockService clockService;

        private readonly string[] supportedFormats;

        public GoToTimeDialogViewModel(IClockService clockService, IHelpService helpService)
            : base(HelpId.JumpToTime, helpService)
        {
            this.clockService = clockService;

            var validationRule = new GoToTimeValidationRule();

            // The formats are copied from the rule so OK parses exactly the text that validation
            // accepted.
            this.supportedFormats = validationRule.SupportedFormats.ToArray();

            this.RegisterValidators(() => this.TimeText, validationRule);
        }

        public string TimeText
        {
            get
            {
                return this.Get<string>();
            }

            set
            {
                this.Set(value);
            }
        }

        public override void OnLoaded()
        {
            base.OnLoaded();

            var currentTime = this.clockService.Position.ToLocalTime();
            this.TimeText = currentTime.ToLongTimeString();
        }

        protected override bool OnOk()
        {
            DateTime newTime;

            if (DateTime.TryParseExact(
                this.TimeText,
                this.supportedFormats,
                CultureInfo.CurrentCulture,
                DateTimeStyles.NoCurrentDateDefault,
                out newTime))
            {
                Telvonex.Core.Logging.Log.Info("ControlEvent - Go to time {0}", this.TimeText);

                var currentTime = this.clockService.Position.ToLocalTime();

                // NoCurrentDateDefault leaves the parsed date empty, so only its time of day
                // counts; e.g. a position of 14:05 local and input "9:30" yields 09:30 on the same
                // local day.
                var goToTime = currentTime.Date + newTime.TimeOfDay;

                this.clockService.MoveToPosition(goToTime.ToUniversalTime());

                return true;
            }

            return false;
        }
    }
}
