// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Controls.Browse): a folder field whose browse button asks for a
// folder with the system's folder dialog and keeps the chosen path.
using System.Windows.Input;
using Telvonex.UI.Mvvm;

namespace Telvonex.UI.Controls.Browse
{
    public class FolderBrowserControlViewModel : ViewModelBase, IFolderBrowserControlViewModel
    {
        public FolderBrowserControlViewModel()
        {
            BrowseCommand = new RelayCommand(Browse);
        }

        public string Path
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public string BrowserDescription
        {
            get { return Get<string>(); }
            set { Set(value); }
        }

        public ICommand BrowseCommand { get; private set; }

        private void Browse()
        {
            var dialog = new Microsoft.Win32.OpenFolderDialog { Title = BrowserDescription, InitialDirectory = Path };
            if (dialog.ShowDialog() == true)
            {
                Path = dialog.FolderName;
            }
        }
    }
}
