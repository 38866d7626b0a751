using System.Collections.Generic;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// What an install of cameras ended with: the cameras that failed.
    /// </summary>
    public class InstallResult
    {
        public InstallResult(IList<InstallCamera> failedCameras)
        {
            FailedCameras = failedCameras;
        }

        public IList<InstallCamera> FailedCameras { get; private set; }
    }
}
