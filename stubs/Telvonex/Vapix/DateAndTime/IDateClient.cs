// Stand-in for the maker's library Telvonex.Vapix: a device's clock.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Telvonex.Vapix.DateAndTime
{
    public interface IDateClient
    {
        /// <summary>Sets the device's clock to <paramref name="utcTime"/> (UTC).</summary>
        Task SetDateAndTimeAsync(VapixDevice device, DateTime utcTime);

        /// <summary>Reads the device's clock (UTC).</summary>
        Task<DateTime> GetDateAndTimeAsync(VapixDevice device, CancellationToken ct);
    }
}
