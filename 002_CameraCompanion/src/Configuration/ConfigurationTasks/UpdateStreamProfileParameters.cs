using System.Collections.Generic;
using Telvonex.Vapix;
using CameraCompanion.Cameras;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// The stream profiles to set on a camera, and whether its second (low) recording rule is to be turned on or off.
    /// </summary>
    public class UpdateStreamProfileParameters
    {
        public Camera Camera { get; set; }

        public VapixCamera VapixCamera { get; set; }

        public IEnumerable<StreamProfile> StreamProfiles { get; set; }

        public bool IsMultistreamingEnabled { get; set; }

        public bool IsSwitchingLowActionRuleOnOrOff { get; set; }
    }
}
