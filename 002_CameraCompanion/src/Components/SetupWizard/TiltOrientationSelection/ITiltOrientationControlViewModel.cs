namespace CameraCompanion.Components.SetupWizard.TiltOrientationSelection
{
    /// <summary>
    /// The wizard page where the tilt orientation (ceiling, wall, desk) of each fisheye camera that has none is chosen.
    /// </summary>
    public interface ITiltOrientationControlViewModel : IWizardPage
    {
    }
}
