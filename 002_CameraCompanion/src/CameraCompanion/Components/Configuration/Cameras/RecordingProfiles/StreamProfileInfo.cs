/*
 * Pairs a stream profile with a display name and renders its frame rate and resolution as display
 * text. The constructor rejects a blank name or a null profile, while Profile stays settable
 * afterwards.
 */
#region Using Directives

using System.Globalization;

using Telvonex.Core.Contracts;

using CameraCompanion.Properties;

using JetBrains.Annotations;

using Services.Components.StreamProfiles;

#endregion

namespace CameraCompanion.Components.Configuration.Cameras.RecordingProfiles
{
    public class StreamProfileInfo
    {
        public StreamProfileInfo([NotNull] string displayName, [NotNull] StreamProfile profile)
        {
            displayName.RequiresNotNullOrWhiteSpace();
            profile.RequiresNotNull();

            Profile = profile;
            DisplayName = displayName;
        }

        public StreamProfile Profile { get; set; }
        
        public string DisplayName { get; private set; }

        public string FrameRate
        {
            // A zero rate is shown as the MaxFrameRate resource text. Other rates use invariant
            // digits, so 25 reads "25" in any locale.
            get { return Profile.FrameRate == 0 ? Resources.MaxFrameRate : Profile.FrameRate.ToString(CultureInfo.InvariantCulture); }
        }

        public string Resolution
        {
            get { return Profile.VideoResolution.ToDisplayString(); }
        }
    }
}
