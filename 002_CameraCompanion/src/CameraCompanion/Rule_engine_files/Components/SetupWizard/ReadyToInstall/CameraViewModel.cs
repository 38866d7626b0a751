/*
 * Turns one WizardCamera into the display text for the ready-to-install page: name, storage,
 * address, warning and tooltip. Each property is recomputed from the camera on every read and
 * raises no change notification.
 */
namespace CameraCompanion.Components.SetupWizard.ReadyToInstall
{
    using System;
    using System.Globalization;
    using System.Windows;
    using Telvonex.UI.Mvvm;
    using Telvonex.Core.Contracts;

    using CameraCompanion.Properties;

    using CameraCompanion.SetupWizard;
    using CameraCompanion.Devices.Storage;

    public class CameraViewModel : ViewModelBase
    {
        /// <summary>
        /// A camera on this port is shown without a port suffix.
        /// </summary>
        private const int DefaultPort = 80;

        private readonly WizardCamera wizardCamera;
        private readonly ISdCardFormatWarningHelper sdCardFormatWarningHelper;
        private readonly IStorageSizeFormatter storageSizeFormatter;

        public CameraViewModel(
            WizardCamera wizardCamera,
            ISdCardFormatWarningHelper sdCardFormatWarningHelper,
            IStorageSizeFormatter storageSizeFormatter)
        {
            Parameter.RequiresNotNull(wizardCamera);

            this.wizardCamera = wizardCamera;
            this.sdCardFormatWarningHelper = sdCardFormatWarningHelper;
            this.storageSizeFormatter = storageSizeFormatter;
        }

        public string Name => this.wizardCamera.Name;

        public string Storage
        {
            get
            {
                // An already installed camera shows this text whatever its storage settings are.
                if (this.wizardCamera.IsAlreadyInstalled)
                {
                    return Properties.Resources.ReadyToInstall_AlreadyConfigured;
                }

                if (this.wizardCamera.IsStorageToUseSDCard)
                {
                    // A total size of zero falls back to the SD text without a size.
                    if (this.wizardCamera.TotalStorageSize != 0)
                    {
                        return String.Format(
                            CultureInfo.CurrentCulture,
                            Properties.Resources.ReadyToInstall_StorageSD_With_Size,
                            this.storageSizeFormatter.Format(this.wizardCamera.TotalStorageSize));
                    }

                    return Properties.Resources.ReadyToInstall_StorageSD;
                }

                if (this.wizardCamera.IsStorageToUseNetworkShare)
                {
                    // A missing share path shows the error text instead of an empty value.
                    return this.wizardCamera.NetworkSharePath ?? Resources.ReadyToInstall_NetworkSharePathError;
                }

                if (this.wizardCamera.HasShareToInstall)
                {
                    return this.wizardCamera.ShareToInstall.Path ?? Resources.ReadyToInstall_NetworkSharePathError;
                }

                return Properties.Resources.ReadyToInstall_StorageNone;
            }
        }

        public string DisplayAddress
        {
            get
            {
                var port = this.wizardCamera.Port == DefaultPort ? string.Empty :
                           string.Format(CultureInfo.InvariantCulture, ":{0}", this.wizardCamera.Port);

                // A camera with a local address in its original site shows fixed resource text in
                // place of its address and port.
                if (!string.IsNullOrEmpty(this.wizardCamera.LocalAddressInOriginalSite))
                {
                    return Properties.Resources.RemoteAccessAddress;
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", this.wizardCamera.Address, port);
            }
        }

        /// <summary>
        /// Each read computes WarningMessage again.
        /// </summary>
        public Visibility WarningVisibility => String.IsNullOrEmpty(WarningMessage) ? Visibility.Collapsed : Visibility.Visible;

        public string WarningMessage
        {
            get
            {
                // Installed cameras, and cameras with neither storage nor a share to install, show
                // no warning.
                if (this.wizardCamera.IsAlreadyInstalled
                    || (this.wizardCamera.StorageToUse == null && this.wizardCamera.ShareToInstall == null))
                {
                    return string.Empty;
                }

                // The SD warning applies only when the SD card is the chosen storage, the helper
                // asks for a format warning and the card is not empty.
                var showsSdCardWarning = this.wizardCamera.IsStorageToUseSDCard
                       && this.sdCardFormatWarningHelper.ShouldDisplayFormatWarning(this.wizardCamera.StorageToUse)
                       && !this.sdCardFormatWarningHelper.IsSdCardEmpty(this.wizardCamera.StorageToUse);

                // Multiple-view devices always get a message, either the manual recording note
                // alone or that note combined with the SD warning.
                if (this.wizardCamera.IsMultipleViewDevice)
                {
                    if (!showsSdCardWarning)
                    {
                        return Resources.ReadyToInstall_RecordingEnabledManually;
                    }
                    
                    return Resources.ReadyToInstall_SdCardAndRecordingWarnings;
                }

                return !showsSdCardWarning ? string.Empty : Resources.ReadyToInstall_SdCardFormatWarning;
            }
        }

        public string ToolTip =>
            Properties.ResourcesExtension.FormatUI(
                Properties.Resources.ReadyToInstall_CameraToolTip,
                this.wizardCamera.SerialNumber,
                this.wizardCamera.ModelName);
    }
}
