// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): tells the commands' sources to ask again whether the commands can run.
namespace Telvonex.UI.Mvvm
{
    public interface ICommandManagerService
    {
        void InvalidateRequerySuggested();
    }

    public class CommandManagerService : ICommandManagerService
    {
        /// <summary>Raises CanExecuteChanged of every relay command alive (buttons bound to them ask CanExecute again).</summary>
        public void InvalidateRequerySuggested()
        {
            RelayCommands.RaiseCanExecuteChanged();
        }
    }
}
