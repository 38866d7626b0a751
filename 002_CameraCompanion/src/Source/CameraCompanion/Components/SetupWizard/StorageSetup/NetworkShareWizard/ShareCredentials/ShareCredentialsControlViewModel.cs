/*
 * Wizard page view model that collects a user name and password and checks them by asking a
 * discovery service to list the shares on the chosen storage device. ApplyConfigurationResultAsync
 * must run first: it loads the device and stored credentials from the shared configuration, or
 * marks the page skipped when the share is entered manually. OnNavigatingToNextAsync then calls
 * the service, keeps the returned share names, and maps each handled failure to a
 * ListSharesStatus. That status drives the error text, error and progress visibility, and whether
 * the inputs are enabled. AppendConfigurationResult writes the share names and credentials back
 * into the configuration.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using Common.Help;
using CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery;
using Core.Components.Shares;
using Services.Components.NetworkShares;
using Telvonex.Core.Threading;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.ShareCredentials
{
    public class ShareCredentialsControlViewModel : NetworkShareWizardPage, IShareCredentialsControlViewModel
    {
        private readonly INetworkShareDiscoveryService networkShareDiscoveryService;
        /// <summary>
        /// Set by ApplyConfigurationResultAsync. OnNavigatingToNextAsync reads its HostAddress, so
        /// configuration must be applied before navigating forward.
        /// </summary>
        private INetworkStorageDeviceViewModel storageDevice;
        /// <summary>
        /// Holds the result of the last successful listing. A later failed listing does not clear
        /// it, because the assignment is skipped when the await throws.
        /// </summary>
        private IEnumerable<string> shareNames;

        public ShareCredentialsControlViewModel(INetworkShareDiscoveryService networkShareDiscoveryService)
        {
            this.networkShareDiscoveryService = networkShareDiscoveryService;
        }

        public string Password
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string UserName
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public bool CredentialsEnabled
        {
            // The inputs are disabled only while a listing request is running.
            get { return ListShareStatus != ListSharesStatus.Working; }
        }
        
        public bool IsPasswordFocused
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public bool IsUserNameFocused
        {
            get { return Get<bool>(); }
            set { Set(value); }
        }

        public ListSharesStatus ListShareStatus
        {
            get { return Get<ListSharesStatus>(); }
            set
            {
                Set(value);
                // All properties are notified because ErrorText, ErrorVisibility,
                // ProgressVisibility and CredentialsEnabled are all derived from this status.
                NotifyAllPropertiesChanged();
            }
        }

        public string ErrorText
        {
            get
            {
                switch (ListShareStatus)
                {
                    case ListSharesStatus.NoContact:
                        return Properties.Resources.ListShares_NoContact;
                    case ListSharesStatus.WrongUserNamePassword:
                        return Properties.Resources.ListShares_WrongUserNamePassword;
                    case ListSharesStatus.GeneralError:
                        return Properties.Resources.ListShares_GeneralError;
                    default:
                        // Unknown, Working, Successful and any other unlisted status show no
                        // message.
                        return string.Empty;
                }
            }
        }

        public Visibility ErrorVisibility
        {
            get
            {
                // Hidden rather than Collapsed keeps the error's layout space reserved, so the
                // form does not shift when a message appears.
                if (ListShareStatus == ListSharesStatus.Unknown || ListShareStatus == ListSharesStatus.Successful || ListShareStatus == ListSharesStatus.Working)
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public Visibility ProgressVisibility
        {
            get
            {
                if (ListShareStatus == ListSharesStatus.Working)
                {
                    return Visibility.Visible;
                }

                return Visibility.Collapsed;
            }
        }
        
        public override HelpId HelpId
        {
            get { return HelpId.NetworkShareCredentialsControl; }
        }

        public override async Task<bool> OnNavigatingToNextAsync()
        {
            if (IsSkipped)
            {
                return true;
            }

            try
            {
                // Both focus flags are cleared first, so a later FocusTextInput moves a flag from
                // false to true.
                ResetInputFocus();

                ListShareStatus = ListSharesStatus.Working;
                // This requires storageDevice to have been set by ApplyConfigurationResultAsync.
                shareNames =
                    await networkShareDiscoveryService.ListSharesAsync(storageDevice.HostAddress, UserName, Password);

                ListShareStatus = ListSharesStatus.Successful;

                return true;
            }
            catch (NoContactException)
            {
                ListShareStatus = ListSharesStatus.NoContact;
            }
            catch (CredentialsException)
            {
                ListShareStatus = ListSharesStatus.WrongUserNamePassword;
                FocusTextInput();
            }
            catch (ListSharesException)
            {
                ListShareStatus = ListSharesStatus.GeneralError;
            }

            // Execution reaches here only after one of the three handled exceptions. Returning
            // false keeps the wizard on this page with the error shown, and any other exception
            // type propagates to the caller.
            return false;
        }

        public override Task ApplyConfigurationResultAsync(
            NetworkShareWizardConfiguration configuration,
            bool navigatesToPrevious = false)
        {
            // Manual entry skips this page: navigation passes straight through and no credentials
            // are loaded.
            IsSkipped = configuration.IsEnteringManually;

            if (IsSkipped)
            {
                return TaskBuilder.FromIsCompleted();
            }

            UserName = configuration.DiscoveryUserName;
            Password = configuration.DiscoveryPassword;
            // The status resets to Unknown so an error left from an earlier visit is hidden.
            ListShareStatus = ListSharesStatus.Unknown;
            
            storageDevice = configuration.Device;

            return TaskBuilder.FromIsCompleted();
        }

        public override void AppendConfigurationResult(NetworkShareWizardConfiguration configuration)
        {
            // This checks the configuration's flag, not IsSkipped, so the result follows the
            // configuration's current value.
            if (configuration.IsEnteringManually)
            {
                // No point adding anything
                return;
            }

            configuration.ShareNames = shareNames;
            configuration.DiscoveryUserName = UserName;
            configuration.DiscoveryPassword = Password;
        }

        /// <summary>
        /// After a rejected login, focus goes to the user name box if it is empty, otherwise to the
        /// password box.
        /// </summary>
        private void FocusTextInput()
        {
            if (string.IsNullOrEmpty(UserName))
            {
                IsUserNameFocused = true;

                return;
            }

            IsPasswordFocused = true;
        }

        private void ResetInputFocus()
        {
            IsPasswordFocused = false;
            IsUserNameFocused = false;
        }
    }
}
