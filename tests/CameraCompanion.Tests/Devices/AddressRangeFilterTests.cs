/*
 * Checks that the discovery address filter, stored as a regular expression in the application
 * settings, allows an address only when it matches, and allows every address when the filter is
 * empty.
 */
using CameraCompanion.Devices.Discovery.Private;
using CameraCompanion.Settings;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class AddressRangeFilterTests
    {
        [Theory]
        [InlineData(@"^192\.168\.1\.", "192.168.1.20", true)]
        [InlineData(@"^192\.168\.1\.", "192.168.10.20", false)]
        [InlineData(@"^192\.168\.1\.", "10.0.0.5", false)]
        [InlineData("", "10.0.0.5", true)]
        public void AddressIsAllowedWhenTheSettingsFilterMatchesIt(string filter, string address, bool allowed)
        {
            using (var settings = new ApplicationSettingsFolder())
            {
                // The escaped dot after the third number keeps a prefix ending in 1 from matching
                // an address whose third number is 10.
                var options = settings.Write(new DiscoveryOptions(), new DiscoveryOptionsSettings { Filter = filter });

                Assert.Equal(allowed, new AddressRangeFilter(options).IsAllowed(address));
            }
        }
    }
}
