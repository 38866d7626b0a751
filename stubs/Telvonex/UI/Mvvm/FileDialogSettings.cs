// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): what the view service's open and save file dialogs show
// and, once closed, the file chosen.
namespace Telvonex.UI.Mvvm
{
    public abstract class FileDialogSettings
    {
        public string DefaultExt { get; set; }

        public string Filter { get; set; }

        public string Title { get; set; }

        public string InitialDirectory { get; set; }

        public string FileName { get; set; }
    }

    public class OpenFileDialogSettings : FileDialogSettings
    {
        public bool MultipleSelect { get; set; }
    }

    public class SaveFileDialogSettings : FileDialogSettings
    {
    }
}
