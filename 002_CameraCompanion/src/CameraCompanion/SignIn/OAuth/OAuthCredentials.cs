using System;

namespace CameraCompanion.SignIn.OAuth
{
    [Serializable]
    public class OAuthCredentials
    {
    }
}
