/*
 * Delay before the first sign-in attempt and delay between retries.
 */
namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth
{
    using System;

    internal interface ISignInDelay
    {
        TimeSpan InitialDelay { get; }

        TimeSpan RetryDelay { get; }
    }
}
