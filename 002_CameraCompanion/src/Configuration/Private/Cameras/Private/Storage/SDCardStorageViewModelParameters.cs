/*
 * Carries what SDCardStorageControlViewModel is built from: the dialog's camera, the device's SD
 * cards with their current cameras, and a troubleshooting command. The constructor rejects a null
 * for any of the three, and the properties are set only there.
 */
using System.Collections.Generic;
using System.Windows.Input;
using CameraCompanion.Cameras;
using CameraCompanion.Devices.Storage;
using Telvonex.Core.Contracts;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class SDCardStorageViewModelParameters
    {
        public SDCardStorageViewModelParameters(
            Camera camera,
            ICommand troubleshootingCommand,
            IDictionary<StorageConfiguration, IList<Camera>> sdCardStorageConfigurations)
        {
            Parameter.RequiresNotNull(camera, nameof(camera));
            Parameter.RequiresNotNull(troubleshootingCommand, nameof(troubleshootingCommand));
            Parameter.RequiresNotNull(sdCardStorageConfigurations, nameof(sdCardStorageConfigurations));

            Camera = camera;
            TroubleshootingCommand = troubleshootingCommand;
            SDCardStorageConfigurations = sdCardStorageConfigurations;
        }

        /// <summary>The camera whose storage dialog this is.</summary>
        public Camera Camera { get; private set; }

        /// <summary>
        /// Passed unchanged into each card's parameters, so every card of the dialog shares the
        /// same command.
        /// </summary>
        public ICommand TroubleshootingCommand { get; private set; }

        /// <summary>The device's SD cards, each with the cameras that record to it now.</summary>
        public IDictionary<StorageConfiguration, IList<Camera>> SDCardStorageConfigurations { get; private set; }
    }
}
