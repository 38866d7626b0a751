/*
 * View model of the import site view; it exposes the command that starts a site import.
 */
namespace CameraCompanion.Sites.Import
{
    using System.ComponentModel;
    using System.Windows.Input;

    using Telvonex.UI.Mvvm;

    internal interface IImportSiteControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        ICommand ImportSiteCommand { get; }
    }
}
