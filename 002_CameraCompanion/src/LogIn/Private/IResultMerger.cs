/*
 * Reduces many per-device log-in results to one attempt result.
 */
using System.Collections.Generic;

namespace CameraCompanion.LogIn.Private
{
    internal interface IResultMerger
    {
        LogInAttemptResult GetMergedLogInAttemptResult(IEnumerable<DeviceLogInResult> logInResults);
    }
}
