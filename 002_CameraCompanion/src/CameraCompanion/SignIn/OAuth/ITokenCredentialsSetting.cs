/*
 * An application setting holding OAuth token credentials that can be read and written; it adds no
 * members.
 */
using Common.Settings;

namespace CameraCompanion.SignIn.OAuth
{
    public interface ITokenCredentialsSetting : IApplicationSetting<OAuthCredentials>, IReadWriteSetting<OAuthCredentials>
    {
    }
}
