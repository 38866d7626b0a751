// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.Browse): the model of a folder field with a browse button.
using System.ComponentModel;
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace Telvonex.UI.Controls.Browse
{
    public interface IFolderBrowserControlViewModel : IViewModelBase, INotifyPropertyChanged
    {
        string Path { get; set; }

        string BrowserDescription { get; set; }

        ICommand BrowseCommand { get; }
    }
}
