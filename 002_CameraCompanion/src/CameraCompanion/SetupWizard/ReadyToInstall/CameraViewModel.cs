/*
 * Turns one wizard camera into display text for the ready-to-install list: its name, a storage
 * summary, an address, an optional warning and a tooltip. Every property reads the wrapped camera
 * each time it is read and caches nothing, so the values follow the camera's current state.
 * WarningVisibility is derived from WarningMessage. Storage size formatting and the SD card checks
 * are handed to the injected helpers.
 */
namespace CameraCompanion.SetupWizard.ReadyToInstall
{
    using Telvonex.Core.Contracts;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Devices.Storage;
    using CameraCompanion.Properties;
    using System.Globalization;
    using System.Windows;

    internal class CameraViewModel : ViewModelBase
    {
        /// <summary>
        /// DisplayAddress leaves out the port suffix when the camera uses this port.
        /// </summary>
        private const int DefaultPort = 80;

        private readonly WizardCamera wizardCamera;
        private readonly ISdCardFormatWarningHelper sdCardFormatWarningHelper;
        private readonly IStorageSizeFormatter storageSizeFormatter;

        public CameraViewModel(WizardCamera wizardCamera, ISdCardFormatWarningHelper sdCardFormatWarningHelper, IStorageSizeFormatter storageSizeFormatter)
        {
            // Only the camera is checked here; the formatter is used only by Storage, and the
            // warning helper only by WarningMessage.
            Parameter.RequiresNotNull(wizardCamera);
            this.wizardCamera = wizardCamera;
            this.sdCardFormatWarningHelper = sdCardFormatWarningHelper;
            this.storageSizeFormatter = storageSizeFormatter;
        }

        public string Name { get { return wizardCamera.Name; } }
        public string Storage
        {
            get
            {
                // Storage is chosen in this order: already configured, then SD card, network
                // share, share to install, and none. For example, an SD card with TotalStorageSize
                // 0 gets the SD text without a size.
                if (wizardCamera.IsAlreadyInstalled || wizardCamera.IsAddedFromOtherSite)
                {
                    return Resources.ReadyToInstall_AlreadyConfigured;
                }

                if (wizardCamera.IsStorageToUseSDCard)
                {
                    if (wizardCamera.TotalStorageSize != 0)
                    {
                        return string.Format(CultureInfo.CurrentCulture, Resources.ReadyToInstall_StorageSD_With_Size, storageSizeFormatter.Format(wizardCamera.TotalStorageSize));
                    }

                    return Resources.ReadyToInstall_StorageSD;
                }
                if (wizardCamera.IsStorageToUseNetworkShare)
                {
                    return wizardCamera.NetworkSharePath ?? Resources.ReadyToInstall_NetworkSharePathError;
                }

                if (wizardCamera.HasShareToInstall)
                {
                    return wizardCamera.ShareToInstall.Path ?? Resources.ReadyToInstall_NetworkSharePathError;
                }

                return Resources.ReadyToInstall_StorageNone;
            }
        }

        public string DisplayAddress
        {
            get
            {
                // Port 8080 gives "address:8080", while port 80 gives just the address. The suffix
                // is built first but is not used when the remote address branch returns.
                var additionalAddress = wizardCamera.Port == DefaultPort ? string.Empty : string.Format(CultureInfo.InvariantCulture, ":{0}", wizardCamera.Port);
                // A non-empty LocalAddressInOriginalSite replaces the address with a fixed remote
                // access text.
                if (!string.IsNullOrEmpty(wizardCamera.LocalAddressInOriginalSite))
                {
                    return Resources.RemoteAccessAddress;
                }

                return string.Format(CultureInfo.InvariantCulture, "{0}{1}", wizardCamera.Address, additionalAddress);
            }
        }

        public Visibility WarningVisibility
        {
            // Visible whenever WarningMessage returns non-empty text, so each read runs the whole
            // warning logic again.
            get { return !string.IsNullOrEmpty(WarningMessage) ? Visibility.Visible : Visibility.Collapsed; }
        }

        public string WarningMessage
        {
            get
            {
                // Because && binds tighter than ||, the result is empty when the camera is already
                // installed, or when both StorageToUse and ShareToInstall are null.
                if (wizardCamera.IsAlreadyInstalled || wizardCamera.StorageToUse == null && wizardCamera.ShareToInstall == null)
                {
                    return string.Empty;
                }

                bool isSdCardFormatEnabled = false;

                // The helper decides whether a format warning applies. For BadFilesystem or
                // NotFormatted disks, the warning is dropped again if the card is empty.
                if (wizardCamera.IsStorageToUseSDCard &&
                    sdCardFormatWarningHelper.ShouldDisplayFormatWarning(wizardCamera.StorageToUse))
                {
                    isSdCardFormatEnabled = true;
                    if (wizardCamera.StorageToUse.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.BadFilesystem ||
                        wizardCamera.StorageToUse.Status == Telvonex.Vapix.Disks.DiskConnectionStatus.NotFormatted)
                    {
                        isSdCardFormatEnabled = !sdCardFormatWarningHelper.IsSdCardEmpty(wizardCamera.StorageToUse);
                    }
                }

                // Multiple view devices always get a message: either the manual recording note or
                // the combined SD card and recording warning.
                if (wizardCamera.IsMultipleViewDevice)
                {
                    if (!isSdCardFormatEnabled)
                    {
                        return Resources.ReadyToInstall_RecordingEnabledManually;
                    }

                    return Resources.ReadyToInstall_SdCardAndRecordingWarnings;
                }

                if (!isSdCardFormatEnabled)
                {
                    return string.Empty;
                }

                return Resources.ReadyToInstall_SdCardFormatWarning;
            }
        }

        public string ToolTip
        {
            get
            {
                // Fills the tooltip resource with the serial number and then the model name, in
                // that order.
                return Resources.ReadyToInstall_CameraToolTip.FormatUI(wizardCamera.SerialNumber, wizardCamera.ModelName);
            }
        }
    }
}
