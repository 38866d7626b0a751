using System.Collections.Generic;
using System.Linq;
using CameraCompanion.SetupWizard;

namespace CameraCompanion.Components.SetupWizard
{
    /// <summary>
    /// What the pages of a wizard have chosen so far: the site, its password and the cameras to add.
    /// </summary>
    public class ConfigurationResult
    {
        public ConfigurationResult()
        {
            AddedCameras = new List<WizardCamera>();
        }

        public string SiteName { get; set; }

        public string Password { get; set; }

        public bool IsDefaultPasswordUsed { get; set; }

        public IList<WizardCamera> AddedCameras { get; private set; }

        public bool HasCameras
        {
            get { return AddedCameras.Any(); }
        }
    }
}
