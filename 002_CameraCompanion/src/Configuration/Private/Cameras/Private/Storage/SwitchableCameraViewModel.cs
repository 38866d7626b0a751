/*
 * Holds a camera's display name and the command that switches to that camera, as an unchanging
 * pair for binding.
 */
using System.Windows.Input;
using Telvonex.Core.Contracts;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Configuration.Private.Cameras.Private.Storage
{
    internal class SwitchableCameraViewModel : ViewModelBase, ISwitchableCameraViewModel
    {
        public SwitchableCameraViewModel(string name, RelayCommand switchToCameraCommand)
        {
            // Rejects a null or whitespace-only name and a null command, so both properties are
            // always set.
            Parameter.RequiresNotNullOrWhiteSpace(name);
            Parameter.RequiresNotNull(switchToCameraCommand);
            Name = name;
            SwitchToCameraCommand = switchToCameraCommand;
        }

        public string Name { get; private set; }
        public ICommand SwitchToCameraCommand { get; private set; }
    }
}
