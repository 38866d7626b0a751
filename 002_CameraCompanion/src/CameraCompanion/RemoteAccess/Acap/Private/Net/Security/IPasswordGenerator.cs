/*
 * Source of generated RemotePassword values.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security
{
    internal interface IPasswordGenerator
    {
        RemotePassword GeneratePassword();
    }
}
