/*
 * Checks how VAPIX parameter lists decide two things: whether a device counts as showing several
 * views, and how many video sources it has. Each test writes its parameters as "name=value" pairs
 * split by ';', turns them into a NameValueCollection with Parse, and hands it to a fresh
 * VapixParametersParser.
 */
using System.Collections.Specialized;
using CameraCompanion.Devices.Parameters.Private;
using Xunit;

namespace CameraCompanion.Tests.Devices
{
    public class VapixParametersParserTests
    {
        /// <summary>
        /// Prefix shared by the first two cases: firmware 9.80.1 reporting three views.
        /// </summary>
        private const string ThreeViews = "Properties.Firmware.Version=9.80.1;Properties.Image.NbrOfViews=3;";

        /// <summary>
        /// With firmware 9.80.1, one enabled view is enough. With 5.40, an enabled view gives false
        /// until ImageSource.I0.CameraTiltOrientation=-90 is added. An empty NbrOfViews gives
        /// false.
        /// </summary>
        [Theory]
        [InlineData(ThreeViews + "Image.I1.Enabled=yes;Image.I2.Enabled=no", true)]
        [InlineData(ThreeViews + "Image.I1.Enabled=no;Image.I2.Enabled=no", false)]
        [InlineData("Properties.Firmware.Version=5.40;Properties.Image.NbrOfViews=3;Image.I1.Enabled=yes", false)]
        [InlineData("Properties.Firmware.Version=5.40;Properties.Image.NbrOfViews=3;Image.I1.Enabled=yes;ImageSource.I0.CameraTiltOrientation=-90", true)]
        [InlineData("Properties.Firmware.Version=9.80.1;Properties.Image.NbrOfViews=;Image.I1.Enabled=yes", false)]
        public void DeviceHasMultipleViewsWhenMoreThanOneViewIsEnabledAndItsFirmwareHasViewAreasOrItIsAFisheye(string parameters, bool isMultipleView)
        {
            Assert.Equal(isMultipleView, new VapixParametersParser().IsMultipleViewDevice(Parse(parameters)));
        }

        /// <summary>
        /// Without multiple views, the count is NbrOfSources, or null when that is 0 or absent.
        /// With multiple views, the count is NbrOfViews on 9.80.1, but 1 on 5.40 or when NbrOfViews
        /// is not a number.
        /// </summary>
        [Theory]
        [InlineData("ImageSource.NbrOfSources=2;Properties.Image.NbrOfViews=8", false, 2)]
        [InlineData("ImageSource.NbrOfSources=0", false, null)]
        [InlineData("Properties.Image.NbrOfViews=8", false, null)]
        [InlineData("ImageSource.NbrOfSources=1;Properties.Firmware.Version=9.80.1;Properties.Image.NbrOfViews=8", true, 8)]
        [InlineData("ImageSource.NbrOfSources=1;Properties.Firmware.Version=5.40;Properties.Image.NbrOfViews=8", true, 1)]
        [InlineData("ImageSource.NbrOfSources=1;Properties.Image.NbrOfViews=many", true, 1)]
        public void SourcesAreTheVideoSourcesOrTheViewsOfAMultipleViewDevice(string parameters, bool isMultipleView, int? sourceCount)
        {
            Assert.Equal(sourceCount, new VapixParametersParser().GetSourceCount(Parse(parameters), isMultipleView));
        }

        /// <summary>
        /// Each ';'-separated piece must hold an '=' because parts[1] is read, but the value after
        /// it may be empty, as in "NbrOfViews=".
        /// </summary>
        private static NameValueCollection Parse(string parameters)
        {
            var collection = new NameValueCollection();
            foreach (var parameter in parameters.Split(';'))
            {
                var parts = parameter.Split('=');
                collection.Add(parts[0], parts[1]);
            }

            return collection;
        }
    }
}
