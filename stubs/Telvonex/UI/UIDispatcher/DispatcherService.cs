// Stand-in for the maker's library Telvonex.UI (Telvonex.UI.UIDispatcher): runs work on the UI thread through the WPF dispatcher.
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;

namespace Telvonex.UI.UIDispatcher
{
    public interface IDispatcherService
    {
        void DispatchOnUIThread(Action action);

        T DispatchOnUIThread<T>(Func<T> function);

        void BeginDispatchOnUIThread(Action action);

        Task DispatchOnUIThreadAsync(Action action);
    }

    public class DispatcherService : IDispatcherService
    {
        public void DispatchOnUIThread(Action action)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        public T DispatchOnUIThread<T>(Func<T> function)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            return dispatcher == null || dispatcher.CheckAccess() ? function() : dispatcher.Invoke(function);
        }

        public void BeginDispatchOnUIThread(Action action)
        {
            // A process that has not loaded WPF (a test host) has no UI thread: the work posted to one is not run there
            // (the view models it makes hold WPF types).
            if (!AppDomain.CurrentDomain.GetAssemblies().Any(assembly => assembly.GetName().Name == "PresentationFramework"))
            {
                return;
            }

            BeginDispatchOnWpfThread(action);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void BeginDispatchOnWpfThread(Action action)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null)
            {
                action();
            }
            else
            {
                dispatcher.BeginInvoke(action);
            }
        }

        public Task DispatchOnUIThreadAsync(Action action)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
                return Task.CompletedTask;
            }

            return dispatcher.InvokeAsync(action).Task;
        }
    }
}
