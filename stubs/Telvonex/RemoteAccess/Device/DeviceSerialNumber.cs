// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Device): a device's serial number as remote
// access names a device.
namespace Telvonex.RemoteAccess.Device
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
