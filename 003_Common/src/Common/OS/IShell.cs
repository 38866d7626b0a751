/*
 * Contract that starts a command asynchronously; arguments default to an empty string and the
 * window style defaults to Normal.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace Common.OS
{
    public interface IShell
    {
        Task StartAsync(string command, string arguments = "", ProcessWindowStyle windowStyle = ProcessWindowStyle.Normal);
    }
}
