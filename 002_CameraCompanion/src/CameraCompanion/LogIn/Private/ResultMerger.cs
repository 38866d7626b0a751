/*
 * Merges per-device login results into one attempt result by priority. Any cancel wins, then any
 * success, then any invalid credentials, and otherwise the result is no contact. On success it
 * also returns the devices that succeeded and the highest access level found.
 */
using System.Collections.Generic;
using System.Linq;
using CameraCompanion.Sites.Access.User;
using CameraCompanion.Devices.Discovery;
using CameraCompanion.Devices.DeviceConnection;

namespace CameraCompanion.LogIn.Private
{
    internal class ResultMerger : IResultMerger
    {
        public LogInAttemptResult GetMergedLogInAttemptResult(IEnumerable<DeviceLogInResult> logInResults)
        {
            // Example: results {Ok, Canceled} give Canceled, and {InvalidCredentials, Ok} give Ok.
            // An empty sequence falls through to NoContact. The input is enumerated several times,
            // so it should be a stable collection.
            if (logInResults.Any(res => res.LogInResult == LogInResultForDevice.Canceled))
            {
                return new LogInAttemptResult(LogInResult.Canceled);
            }
            else if (logInResults.Any(res => res.LogInResult == LogInResultForDevice.Ok))
            {
                return new LogInAttemptResult(
                    LogInResult.Ok,
                    GetHighestUserAccessLevel(logInResults),
                    logInResults.Where(res => res.LogInResult == LogInResultForDevice.Ok).Select(res => res.DeviceConnectionInfo));
            }
            else if (logInResults.Any(res => res.LogInResult == LogInResultForDevice.InvalidCredentials))
            {
                return new LogInAttemptResult(LogInResult.InvalidCredentials);
            }
            else
            {
                return new LogInAttemptResult(LogInResult.NoContact);
            }
        }

        /// <summary>
        /// Example: levels {Viewer, Operator} give Operator. If no result is Administrator or
        /// Operator, including any other level, the answer is Viewer.
        /// </summary>
        private static UserAccessLevel GetHighestUserAccessLevel(IEnumerable<DeviceLogInResult> results)
        {
            if (results.Any(result => result.UserAccessLevel == UserAccessLevel.Administrator))
            {
                return UserAccessLevel.Administrator;
            }
            else if (results.Any(result => result.UserAccessLevel == UserAccessLevel.Operator))
            {
                return UserAccessLevel.Operator;
            }
            else
            {
                return UserAccessLevel.Viewer;
            }
        }
    }
}
