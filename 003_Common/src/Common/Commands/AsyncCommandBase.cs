/*
 * Adapts async work to WPF's synchronous ICommand. Execute starts ExecuteAsync without awaiting it
 * and passes the task to FailOnFaulted. CanExecuteChanged subscriptions are forwarded to
 * CommandManager.RequerySuggested, so WPF's own requery cycle prompts re-evaluation of the
 * abstract CanExecute.
 */
using System.Threading.Tasks;
using System.Windows.Input;
namespace Common.Commands
{

    /// <summary>
    /// IAsyncCommand base class.
    /// </summary>
    public abstract class AsyncCommandBase : IAsyncCommand
    {
        /// <inheritdoc />
        public event global::System.EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        /// <inheritdoc />
        public abstract bool CanExecute(object parameter = null);

        /// <inheritdoc />
        public void Execute(object parameter = null)
        {
            ExecuteAsync(parameter).FailOnFaulted();
        }

        /// <inheritdoc />
        public abstract Task ExecuteAsync(object parameter = null);
    }
}
