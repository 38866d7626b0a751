using System.Collections.Generic;
using Telvonex.Vapix;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.Media.StreamProfiles;

namespace CameraCompanion.Configuration.ConfigurationTasks
{
    /// <summary>
    /// Tells whether a camera's stream profiles and recording rules are the ones the program sets up.
    /// </summary>
    public interface IConfigurationErrorValidator
    {
        bool IsValidStreamProfile(VapixCamera vapixCamera, string profileName);

        bool IsDefaultStreamProfilesMissing(VapixCamera camera, IEnumerable<StreamProfile> streamProfiles);

        bool IsUsingValidStreamProfile(VapixCamera camera, ActionRule actionRule);
    }
}
