// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.Mvvm): asks WPF to query the commands' CanExecute again.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace Telvonex.UI.Mvvm
{
    public interface ICommandManagerService
    {
        void InvalidateRequerySuggested();
    }

    public class CommandManagerService : ICommandManagerService
    {
        public void InvalidateRequerySuggested()
        {
            // Only a process that has loaded WPF shows commands; the others have nothing to query again.
            if (AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationCore"))
            {
                InvalidateWpfCommands();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void InvalidateWpfCommands()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
