/*
 * Carries what one SD card view model is built from; SDCardStorageControlViewModel fills one per
 * card. Every argument except the display name and the single-card flag is checked for null, and
 * the properties are set only in the constructor.
 */
using System.Collections.Generic;
using System.Windows.Input;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class SDCardViewModelParameters
    {
        /// <summary>
        /// As SDCardStorageControlViewModel builds them, associatedCameras is the part of
        /// camerasSameSerial that the association manager ties to this card.
        /// </summary>
        public SDCardViewModelParameters(
            StorageConfiguration sdCardConfiguration,
            IEnumerable<Camera> camerasSameSerial,
            IEnumerable<Camera> associatedCameras,
            bool isSingleCard,
            string diskDisplayName,
            ICommand troubleshootingCommand)
        {
            Parameter.RequiresNotNull(sdCardConfiguration, nameof(sdCardConfiguration));
            Parameter.RequiresNotNull(camerasSameSerial, nameof(camerasSameSerial));
            Parameter.RequiresNotNull(associatedCameras, nameof(associatedCameras));
            Parameter.RequiresNotNull(troubleshootingCommand, nameof(troubleshootingCommand));

            SDCardConfiguration = sdCardConfiguration;
            CamerasSameSerial = camerasSameSerial;
            AssociatedCameras = associatedCameras;
            IsSingleCard = isSingleCard;
            DiskDisplayName = diskDisplayName;
            TroubleshootingCommand = troubleshootingCommand;
        }

        /// <summary>
        /// The card itself, with its disk and its clean-up age.
        /// </summary>
        public StorageConfiguration SDCardConfiguration { get; private set; }

        /// <summary>The cameras of the device (its video sources in the site).</summary>
        public IEnumerable<Camera> CamerasSameSerial { get; private set; }

        /// <summary>The cameras that record to the card.</summary>
        public IEnumerable<Camera> AssociatedCameras { get; private set; }

        /// <summary>Whether the device has this one card only.</summary>
        public bool IsSingleCard { get; private set; }

        /// <summary>
        /// A 1-based name formatted from the card's place in DiskId order; for example, the second
        /// card gets the name formatted with 2. Unlike the references above, it is not checked for
        /// null.
        /// </summary>
        public string DiskDisplayName { get; private set; }

        /// <summary>
        /// The same command instance for every card of the dialog.
        /// </summary>
        public ICommand TroubleshootingCommand { get; private set; }
    }
}
