using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace CameraCompanion.Components.Configuration.Sites.Name
{
    /// <summary>
    /// The model for the name part of the sites control.
    /// </summary>
    public interface INameControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Gets a command to change the site name.
        /// </summary>
        RelayCommandAsync ChangeNameCommand { get; }

        /// <summary>
        /// Gets a command to cancel the name change.
        /// </summary>
        ICommand CancelCommand { get; }

        /// <summary>
        /// Gets or sets the site name.
        /// </summary>
        string SiteName { get; set; }

        /// <summary>
        /// Gets or sets whether the site name can be edited or not.
        /// </summary>
        bool IsEditing { get; set; }

        /// <summary>
        /// Gets or sets the visibility of the site name while not being edited.
        /// </summary>
        Visibility IsEditingVisibility { get; set; }

        /// <summary>
        /// Gets or sets whether the site name can be edited or not.
        /// </summary>
        bool IsEditingEnabled { get; set; }
    }
}
