/*
 * Wraps a stream profile with a display name and formats its frame rate and resolution for the
 * view.
 */
using System.Globalization;
using Telvonex.Core.Contracts;
using CameraCompanion.Media.StreamProfiles;
using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Properties;

namespace CameraCompanion.Recordings.Profiles.Private
{
    internal class StreamProfileInfo
    {
        public StreamProfileInfo(string displayName, StreamProfile profile)
        {
            // The display name must contain non-whitespace text and the profile must be non-null.
            Parameter.RequiresNotNullOrWhiteSpace(displayName);
            Parameter.RequiresNotNull(profile);

            Profile = profile;
            DisplayName = displayName;
        }

        public StreamProfile Profile { get; set; }

        public string DisplayName { get; private set; }

        /// <summary>
        /// A frame rate of 0 is shown as the maximum frame rate text; any other value is printed
        /// with invariant digits, so 30 becomes "30".
        /// </summary>
        public string FrameRate => Profile.FrameRate == 0 ? Resources.MaxFrameRate : Profile.FrameRate.ToString(CultureInfo.InvariantCulture);

        public string Resolution => Profile.VideoResolution.ToDisplayString();
    }
}
