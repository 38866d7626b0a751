using System.Collections.Generic;
using System.Linq;
using Telvonex.Vapix.Disks;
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

        /// <summary>Whether a camera is to record to a network share chosen in the network share wizard.</summary>
        public bool HasAnyCameraWithShare
        {
            get { return AddedCameras.Any(camera => camera.HasShareToInstall); }
        }

        /// <summary>Whether a camera is to record to a disk in the given state.</summary>
        public bool HasAnyCameraWithDiskStatus(DiskConnectionStatus status)
        {
            return AddedCameras.Any(camera => camera.StorageToUse != null && camera.StorageToUse.Status == status);
        }
    }
}
