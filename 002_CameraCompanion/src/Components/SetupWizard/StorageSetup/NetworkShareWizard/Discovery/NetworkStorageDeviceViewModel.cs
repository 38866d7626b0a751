/*
 * Presents one discovered network storage device in the share wizard. The constructor copies the
 * device's name, addresses, manufacturer and model into read-only properties. OpenAdminPageCommand
 * asks the shell service to open the device's admin page address, and a launch failure is only
 * logged.
 */
using System.ComponentModel;
using System.Diagnostics;
using Telvonex.UI.Mvvm;
using CameraCompanion.Devices.Storage.NetworkShares;
using Services.Components.NetworkShares;
using Common.OS;

namespace CameraCompanion.Components.SetupWizard.StorageSetup.NetworkShareWizard.Discovery
{
    public class NetworkStorageDeviceViewModel : ViewModelBase, INetworkStorageDeviceViewModel
    {
        private readonly IShell shell;

        public NetworkStorageDeviceViewModel(NetworkShareDevice device, IShell shell)
        {
            // Only the device is checked here; shell is stored without a null check.
            Telvonex.Core.Contracts.Parameter.RequiresNotNull(device);

            this.shell = shell;

            // Values are read once, so later changes to the device object do not appear in this
            // view model.
            Name = device.Name;
            Address = device.Address;
            Manufacturer = device.Manufacturer;
            AdminPageAddress = device.AdminPageAddress;
            HostAddress = device.HostAddress;
            ModelName = device.ModelName;

            OpenAdminPageCommand = new RelayCommandAsync(OpenAdminPageAsync);
        }

        public RelayCommandAsync OpenAdminPageCommand { get; private set; }

        public string Name { get; private set; }

        public string Manufacturer { get; private set; }

        public string Address { get; private set; }

        public string AdminPageAddress { get; private set; }

        public string HostAddress { get; private set; }

        public string ModelName { get; private set; }

        private async System.Threading.Tasks.Task OpenAdminPageAsync()
        {
            try
            {
                // Passes empty arguments and a normal window style. Only Win32Exception is caught
                // and logged as a warning; any other exception reaches the command.
                await shell.StartAsync(AdminPageAddress, "", ProcessWindowStyle.Normal);
            }
            catch (Win32Exception e)
            {
                Telvonex.Core.Logging.Log.Warn("Failed to open path: {0}", e);
            }
        }
    }
}
