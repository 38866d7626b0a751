/*
 * Share credentials page contract: user name and password, whether they can be edited, the share
 * listing status, and error text with error and progress visibility.
 */
using System.Windows;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareCredentials
{
    public interface IShareCredentialsControlViewModel : INetworkShareWizardPage
    {
        string Password { get; set; }
        string UserName { get; set; }

        bool CredentialsEnabled { get; }

        ListSharesStatus ListShareStatus { get; set; }

        string ErrorText { get; }

        Visibility ErrorVisibility { get; }
        Visibility ProgressVisibility { get; }
    }

    /// <summary>
    /// Unknown is declared first, so it is the default value of an unset listing status.
    /// </summary>
    public enum ListSharesStatus
    {
        Unknown,
        Successful,
        Working,
        NoContact,
        WrongUserNamePassword,
        GeneralError,
    }
}
