/*
 * Contract for the automatic NAS configuration page, exposing the configuration status and whether
 * the password field has focus.
 */
namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Automatic
{
    public interface INetworkShareAutoConfigControlViewModel : INetworkShareWizardPage
    {
        NasAutomaticConfigurationStatus Status { get; }

        bool IsPasswordFocused { get; set; }
    }

    /// <summary>
    /// Unknown is declared first, so it is the default value of an unset status.
    /// </summary>
    public enum NasAutomaticConfigurationStatus
    {
        Unknown,
        CheckingCompatibility,
        Configuring,
        Ok,
        IsNotAutoConfigurable,
        UnableToConfigure,
        InsufficientSpaceError,
        AuthenticationError,
        CommunicationError,
        Canceled
    }
}
