using System.ComponentModel;
using System.Globalization;
using System.Threading.Tasks;
using Telvonex.Core.Logging;

namespace Common.OS.Private
{
    /// <summary>
    /// Opens a folder or file in the Windows Explorer, or the folder of a file with the file selected. A silent call
    /// logs that the Explorer could not be started instead of failing.
    /// </summary>
    internal class Explorer : IExplorer
    {
        private const string ExplorerCommand = "explorer.exe";

        private readonly IShell shell;

        public Explorer(IShell shell)
        {
            this.shell = shell;
        }

        public Task OpenAsync(string path, bool isSilent = false)
        {
            return StartAsync(string.Format(CultureInfo.InvariantCulture, "\"{0}\"", path), isSilent);
        }

        public Task OpenAndSelectAsync(string path, bool isSilent = false)
        {
            return StartAsync(string.Format(CultureInfo.InvariantCulture, "/select,\"{0}\"", path), isSilent);
        }

        private async Task StartAsync(string arguments, bool isSilent)
        {
            try
            {
                await shell.StartAsync(ExplorerCommand, arguments).ConfigureAwait(false);
            }
            catch (Win32Exception ex)
            {
                if (!isSilent)
                {
                    throw;
                }

                Log.Warn("Could not start the Explorer with {0}: {1}", arguments, ex.Message);
            }
        }
    }
}
