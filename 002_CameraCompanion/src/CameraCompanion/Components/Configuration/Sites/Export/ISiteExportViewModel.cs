using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.Export
{
    /// <summary>
    /// Defines a model for the export part of the site control.
    /// </summary>
    public interface ISiteExportViewModel: IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets the export command.
        /// </summary>
        ICommand ExportCommand { get; }
    }
}
