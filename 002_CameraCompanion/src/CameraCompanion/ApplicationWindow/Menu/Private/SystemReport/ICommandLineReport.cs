using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.ApplicationWindow.Menu.Private.SystemReport
{
    /// <summary>
    /// A report written by a command of the computer.
    /// </summary>
    public interface ICommandLineReport
    {
        /// <summary>
        /// Runs <paramref name="command"/> with <paramref name="arguments"/> and writes what it prints to <paramref name="outputFilePath"/>;
        /// when it cannot run, the reason goes to a file of the same name ending in .error.
        /// </summary>
        Task CreateReportAsync(string reportName, string command, string arguments, string outputFilePath, CancellationToken ct);
    }
}
