// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): calls handlers when WPF's command manager suggests that
// the commands be queried again (focus, input).
using System;
using System.Windows.Input;

namespace Telvonex.UI.Mvvm
{
    public interface ICommandManagerObserver
    {
        void RegisterHandler(Action handler);
    }

    public class CommandManagerObserver : ICommandManagerObserver
    {
        public void RegisterHandler(Action handler)
        {
            CommandManager.RequerySuggested += (sender, e) => handler();
        }
    }
}
