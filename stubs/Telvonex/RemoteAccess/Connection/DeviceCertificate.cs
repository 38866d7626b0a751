// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Connection): the certificate a device's remote
// access is known by, kept by its fingerprint.
namespace Telvonex.RemoteAccess.Connection
{
    public class DeviceCertificate
    {
        public DeviceCertificate(string fingerprint)
        {
            Fingerprint = fingerprint;
        }

        public string Fingerprint { get; private set; }
    }
}
