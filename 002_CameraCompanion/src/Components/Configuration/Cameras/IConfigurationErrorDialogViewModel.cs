using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Cameras
{
    /// <summary>
    /// The dialog that tells that a camera's configuration (its stream profiles or recording rules) is not as the program
    /// set it up and asks whether to repair it.
    /// </summary>
    public interface IConfigurationErrorDialogViewModel : IExtendedDialogViewModelBase
    {
    }
}
