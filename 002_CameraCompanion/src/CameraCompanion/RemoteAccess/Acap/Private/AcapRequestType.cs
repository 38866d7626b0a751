/*
 * Kinds of setup request, carried in ISetupRequest.RequestType.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private
{
    internal enum AcapRequestType
    {
        PublicKey,
        Signature,
        SetAddress,
        SetDeviceCredentials,
        SetSalt
    }
}
