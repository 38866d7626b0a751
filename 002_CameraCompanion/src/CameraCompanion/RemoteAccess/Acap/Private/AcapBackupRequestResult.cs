/*
 * Results of an ACAP backup request; Ok is first, so it is the zero default.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal enum AcapBackupRequestResult
    {
        Ok,
        Failed,
        Canceled,
        Unknown
    }
}
