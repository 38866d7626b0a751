/*
 * Runs a cancellable search and calls the progress action for each SSDP device it finds.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CameraCompanion.Devices.Discovery.SimpleServiceDiscovery
{
    public interface ISearchClient
    {
        Task SearchAsync(Action<SsdpDevice> progress, SearchOption searchOptions, CancellationToken ct);
    }
}
