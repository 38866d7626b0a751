/*
 * Single-instance service whose only operation starts monitoring the computer's state.
 */
using Telvonex.Core.DependencyInjection;

namespace CameraCompanion.Components.Startup
{
    [SingleInstance]
    public interface IComputerStateMonitor
    {
        void StartMonitoring();
    }
}
