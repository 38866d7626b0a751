using System.Collections.Generic;
using Telvonex.Vapix.ActionRules;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Devices.Storage
{
    /// <summary>
    /// Finds the disk that a camera already in the site records to.
    /// </summary>
    public interface IStorageResolver
    {
        /// <summary>The disk id the camera's recording rules name (an enabled rule first), or null.</summary>
        string GetDefaultDiskId(WizardCamera wizardCamera, IList<ActionRule> deviceActionRules);
    }
}
