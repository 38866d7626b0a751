/*
 * Supplies fixed sign-in waits: one second before the first attempt and five seconds before the
 * retry.
 */
using System;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth
{
    internal class SignInDelay : ISignInDelay
    {
        public TimeSpan InitialDelay
        {
            get { return TimeSpan.FromSeconds(1); }
        }

        public TimeSpan RetryDelay
        {
            get { return TimeSpan.FromSeconds(5); }
        }
    }
}
