/*
 * Exposes WPF's static Keyboard.ClearFocus through the instance interface IWpfKeyboard.
 */
using System.Windows.Input;

namespace CameraCompanion.Components.SetupWizard.AddCameras
{
    public class WpfKeyboard : IWpfKeyboard
    {
        public void ClearFocus()
        {
            Keyboard.ClearFocus();
        }
    }
}
