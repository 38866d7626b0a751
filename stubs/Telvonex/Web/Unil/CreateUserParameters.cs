// Stand-in for the maker's library Telvonex.Web (Telvonex.Web.Unil): what the web services need to create the user account of
// a device (a "unil" user): its serial number, the signature its Remote Access ACAP made of the password, the password and salt.
using System.Collections.Generic;
using System.Linq;
using Telvonex.Web.DeviceSignalChannel;

namespace Telvonex.Web.Unil
{
    public class CreateUserParameters
    {
        public CreateUserParameters(DeviceSerialNumber serialNumber, IEnumerable<byte> signature, string password, string salt)
        {
            SerialNumber = serialNumber;
            Signature = signature == null ? new byte[0] : signature.ToArray();
            Password = password;
            Salt = salt;
        }

        public DeviceSerialNumber SerialNumber { get; private set; }

        public byte[] Signature { get; private set; }

        public string Password { get; private set; }

        public string Salt { get; private set; }
    }
}
