/*
 * Starts a command through the shell on a pool thread. The task completes once the process is
 * started, without waiting for it to exit.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace Common.OS.Private
{
    internal class Shell : IShell
    {
        public Task StartAsync(string command, string arguments = "", ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal)
        {
            return Task.Run(() =>
            {
                using (Process.Start(new ProcessStartInfo(command, arguments) { UseShellExecute = true, WindowStyle = windowStyle }))
                {
                }
            });
        }
    }
}
