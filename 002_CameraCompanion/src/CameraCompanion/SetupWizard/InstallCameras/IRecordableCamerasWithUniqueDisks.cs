using System.Collections.Generic;

namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// Among the cameras of one device (its views or ports), those that record, one for each disk they record to.
    /// </summary>
    public interface IRecordableCamerasWithUniqueDisks
    {
        IEnumerable<InstallCamera> GetRecordableCamerasWithUniqueDisks(IEnumerable<InstallCamera> camerasSameSerial);
    }
}
