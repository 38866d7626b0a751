using System.Threading.Tasks;
using System.Windows.Input;
namespace Common.Commands
{

    /// <summary>
    /// Async ICommand interface.
    /// </summary>
    public interface IAsyncCommand : ICommand
    {
        /// <summary>
        /// The execute method
        /// </summary>
        /// <param name="parameter">
        /// The parameter to execute with, this can be null.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        Task ExecuteAsync(object parameter = null);
    }
}
