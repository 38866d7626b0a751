/*
 * A setup message as text, tagged with its AcapRequestType.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal interface ISetupRequest
    {
        AcapRequestType RequestType { get; }

        string Message { get; }
    }
}
