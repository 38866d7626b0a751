/*
 * Setup reply codes; ConfigurationReceived is assigned Success, so both equal zero.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net
{
    internal enum ResponseCode
    {
        Success,
        Error,
        ConfigurationReceived = Success
    }
}
