// Stand-in for the maker's library Telvonex.RemoteAccess (Telvonex.RemoteAccess.Connection): a device's certificate, known by its fingerprint.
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
