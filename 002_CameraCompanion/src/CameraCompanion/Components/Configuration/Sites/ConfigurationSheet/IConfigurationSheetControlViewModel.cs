using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.ConfigurationSheet
{
    /// <summary>
    /// The model for the workspace configuration sheet control.
    /// </summary>
    public interface IConfigurationSheetControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the command to save the configuration sheet.
        /// </summary>
        ICommand SaveCommandAsync { get; }
    }
}
