/*
 * Checks discovered addresses against the configured Filter setting. A non-empty Filter is
 * compiled once into a regex at construction, and each address is then tested against that regex.
 */
using System.Text.RegularExpressions;
using Telvonex.Core.Contracts;
using Telvonex.Core.DependencyInjection;
using Common.Settings;

namespace CameraCompanion.Devices.Discovery.Private
{
    [SingleInstance]
    internal class AddressRangeFilter : IAddressRangeFilter
    {
        private readonly Regex regexp;

        public AddressRangeFilter(IDiscoveryOptionsSettings options)
        {
            Parameter.RequiresNotNull(options, "options");

            if (!string.IsNullOrEmpty(options.Value.Filter))
            {
                regexp = new Regex(options.Value.Filter, RegexOptions.Compiled);
            }
            else
            {
                regexp = null;
            }
        }

        public bool IsAllowed(string address)
        {
            // With no filter, every address is allowed. An unanchored pattern can match anywhere
            // inside the address.
            return regexp == null || regexp.IsMatch(address);
        }
    }
}
