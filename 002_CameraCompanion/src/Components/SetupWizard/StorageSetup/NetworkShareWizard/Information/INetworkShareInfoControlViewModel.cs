/*
 * Share wizard page contract that adds an editable admin address.
 */
namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Information
{
    public interface INetworkShareInfoControlViewModel : INetworkShareWizardPage
    {
        string AdminAddress { get; set; }
    }
}
