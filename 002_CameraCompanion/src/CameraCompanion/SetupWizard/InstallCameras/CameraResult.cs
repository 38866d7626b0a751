namespace CameraCompanion.SetupWizard.InstallCameras
{
    /// <summary>
    /// How the install sequence ended for one camera.
    /// </summary>
    public class CameraResult
    {
        public CameraResult(bool isSuccessful, InstallCamera camera)
        {
            IsSuccessful = isSuccessful;
            Camera = camera;
        }

        public bool IsSuccessful { get; private set; }

        public InstallCamera Camera { get; private set; }
    }
}
