/*
 * Carries the inputs that the profile settings view model is built from: the two original stream
 * profiles, the resolutions to offer, the high and low video ids, and the multistreaming flag. The
 * constructor null-checks the profiles and the resolution sequence; the video ids and the flag are
 * stored as given.
 */
namespace CameraCompanion.Recordings.Profiles.Settings
{
    using System.Collections.Generic;
    using Telvonex.Core.Contracts;
    using CameraCompanion.Media.StreamProfiles;
    using CameraCompanion.Media.StreamProfiles.Resolutions;
    using CameraCompanion.Media.StreamingSessions;

    internal class ProfileSettingsControlViewModelParameters
    {
        public StreamProfile LowStreamProfile { get; private set; }

        public StreamProfile HighStreamProfile { get; private set; }

        /// <summary>
        /// The sequence reference is stored without copying, and the view model enumerates it again
        /// on each list rebuild.
        /// </summary>
        public IEnumerable<Resolution> SupportedResolutions { get; private set; }

        public VideoId HighVideoId { get; private set; }

        public VideoId LowVideoId { get; private set; }

        public bool IsMultistreamingEnabled { get; private set; }

        public ProfileSettingsControlViewModelParameters(
            StreamProfile lowStreamProfile,
            StreamProfile highStreamProfile,
            IEnumerable<Resolution> supportedResolutions,
            VideoId highVideoId,
            VideoId lowVideoId,
            bool isMultistreamingEnabled)
        {
            Parameter.RequiresNotNull(lowStreamProfile, "lowStreamProfile");
            Parameter.RequiresNotNull(highStreamProfile, "highStreamProfile");
            Parameter.RequiresNotNull(supportedResolutions, "supportedResolutions");

            LowStreamProfile = lowStreamProfile;
            HighStreamProfile = highStreamProfile;
            SupportedResolutions = supportedResolutions;
            HighVideoId = highVideoId;
            LowVideoId = lowVideoId;
            IsMultistreamingEnabled = isMultistreamingEnabled;
        }
    }
}
