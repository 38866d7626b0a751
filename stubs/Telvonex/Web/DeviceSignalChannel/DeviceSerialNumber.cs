// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.DeviceSignalChannel): a device's serial number as the maker's
// web services name a device.
namespace Telvonex.Web.DeviceSignalChannel
{
    public class DeviceSerialNumber
    {
        public DeviceSerialNumber(string serialNumber)
        {
            Value = serialNumber.ToUpperInvariant();
        }

        public string Value { get; private set; }

        public override string ToString()
        {
            return Value;
        }
    }
}
