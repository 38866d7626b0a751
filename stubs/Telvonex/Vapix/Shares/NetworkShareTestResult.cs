// Stand-in for the maker's library Telvonex.Vapix: what a device found when it tried a network share.
namespace Telvonex.Vapix.Shares
{
    public enum NetworkShareTestResult
    {
        Ok,
        ContactError,
        CannotReachDevice,
        MountError,
        ReadError,
        WriteError,
        UnknownError
    }
}
