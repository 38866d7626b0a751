/*
 * Edits a camera's video overlay: custom text, whether date and time are shown, and their formats.
 * The constructor copies an OverlaySettings into editable properties and fills the date and time
 * format lists so that a selection always exists. OverlaySettings builds a new settings object
 * from the current selections whenever it is read.
 */
namespace CameraCompanion.Configuration.Private.Cameras.Private.Overlay
{
    using System.Collections.Generic;
    using System.Linq;
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm.Validation;
    using CameraCompanion.Cameras;
    using global::Common.Help;
    using ConfigurationTasks;
    using CameraCompanion.Components.Configuration.Cameras;

    internal class VideoOverlayDialogViewModel : HelpEnabledDialogViewModelBase, IVideoOverlayDialogViewModel
    {
        private readonly bool backgroundColourSupported;
        /// <summary>
        /// Two choices; the first, "12", is the fallback when the stored time format matches
        /// neither.
        /// </summary>
        private readonly IEnumerable<OverlayTimeFormat> timeFormats = new[]
        {
            new OverlayTimeFormat("12"),
            new OverlayTimeFormat("24")
        };
        /// <summary>
        /// Filled per instance from the predefined list plus any unknown stored format.
        /// </summary>
        private readonly List<string> dateFormats = new List<string>();
        private readonly string[] predefinedDateFormats = { "YYYY-MM-DD", "MM/DD/YYYY", "DD.MM.YYYY" };

        public VideoOverlayDialogViewModel(Camera camera, OverlaySettings overlaySettings, IHelpService helpService)
            : base(HelpId.VideoOverlayDialog, helpService)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(overlaySettings, nameof(overlaySettings));
            Parameter.RequiresNotNull(helpService, nameof(helpService));

            ShowDateAndTime = overlaySettings.ShowDateTime;
            backgroundColourSupported = overlaySettings.BackgroundColorSupported;
            SetupDateFormats(overlaySettings);
            SetupTimeFormats(overlaySettings);
            ShowOverlayText = overlaySettings.ShowOverlayText;
            // When overlay text is off, the field is seeded with the camera name, but only if that
            // name is Latin-1 compatible; otherwise it is seeded with an empty string.
            OverlayText = overlaySettings.ShowOverlayText ? overlaySettings.OverlayText : GetLatin1Characters(camera.Name);
            // The rule is registered on both OverlayText and ShowOverlayText, so toggling the
            // checkbox also takes part in validating the text.
            RegisterValidators(() => OverlayText,
                () => ShowOverlayText, new OverlayValidationRule());
        }

        public bool ShowOverlayText
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public string OverlayText
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool ShowDateAndTime
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public IEnumerable<OverlayTimeFormat> TimeFormats => timeFormats;

        public IEnumerable<string> DateFormats => dateFormats;

        public OverlayTimeFormat SelectedTimeFormat
        {
            get { return Get<OverlayTimeFormat>(); }
            set { Set(value); }
        }

        public string SelectedDateFormat
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        /// <summary>
        /// The text is passed as null when overlay text is off. SelectedTimeFormat is not null here
        /// because SetupTimeFormats always falls back to the first format.
        /// </summary>
        public OverlaySettings OverlaySettings => new OverlaySettings(ShowOverlayText ? OverlayText : null, ShowDateAndTime, SelectedDateFormat, SelectedTimeFormat.TimeFormat, backgroundColourSupported);

        private void SetupTimeFormats(OverlaySettings overlaySettings)
        {
            // Uses ordinal string comparison; for example a stored "24" selects the second entry,
            // while an unknown value falls back to "12".
            OverlayTimeFormat selectedTime = TimeFormats.FirstOrDefault(format => string.Equals(format.TimeFormat, overlaySettings.TimeFormat));
            SelectedTimeFormat = selectedTime ?? TimeFormats.First();
        }

        /// <summary>
        /// A blank stored format selects "YYYY-MM-DD". A non-blank format not in the list, such as
        /// "DD/MM/YYYY", is appended so it can still be selected, which means the lookup below
        /// always finds a match.
        /// </summary>
        private void SetupDateFormats(OverlaySettings overlaySettings)
        {
            dateFormats.AddRange(predefinedDateFormats);
            string dateFormat = overlaySettings.DateFormat;
            if (string.IsNullOrWhiteSpace(dateFormat))
            {
                dateFormat = dateFormats.First();
            }
            else if (!dateFormats.Contains(dateFormat))
            {
                dateFormats.Add(dateFormat);
            }

            SelectedDateFormat = dateFormats.FirstOrDefault(format => string.Equals(format, dateFormat));
        }

        /// <summary>
        /// Names with any non-Latin-1 character are dropped entirely rather than partly filtered.
        /// </summary>
        private static string GetLatin1Characters(string name)
        {
            if (!Latin1Verifier.IsLatin1Compatible(name))
            {
                return string.Empty;
            }

            return name;
        }
    }
}
