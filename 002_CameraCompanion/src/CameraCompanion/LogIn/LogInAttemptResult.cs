/*
 * Immutable outcome of a whole log-in attempt: an overall result code, the user's access level and
 * the device connections involved. Unlike DeviceLogInResult, the main constructor checks nothing,
 * so any argument, including the device collection, may be null.
 */
using System.Collections.Generic;
using Telvonex.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn
{
    internal class LogInAttemptResult
    {
        private readonly IEnumerable<DeviceConnectionInfo> deviceConnectionInfos;

        private readonly LogInResult logInResult;

        private readonly UserAccessLevel userAccessLevel;

        public LogInAttemptResult(
            LogInResult logInResult,
            UserAccessLevel userAccessLevel,
            IEnumerable<DeviceConnectionInfo> deviceConnectionInfos)
        {
            this.logInResult = logInResult;
            this.userAccessLevel = userAccessLevel;
            // The sequence is kept by reference, so a lazily evaluated or later-changed collection
            // is what DeviceConnectionInfos hands out.
            this.deviceConnectionInfos = deviceConnectionInfos;
        }

        /// <summary>
        /// Failure-only shortcut that sets the access level to Unknown and the device list to null.
        /// Callers reading DeviceConnectionInfos after a failed attempt must expect null, and
        /// passing Ok fails the precondition.
        /// </summary>
        public LogInAttemptResult(LogInResult logInResult) : this(logInResult, UserAccessLevel.Unknown, null)
        {
            Parameter.Requires(logInResult != LogInResult.Ok);
        }

        public LogInResult LogInResult
        {
            get
            {
                return logInResult;
            }
        }

        public UserAccessLevel UserAccessLevel
        {
            get
            {
                return userAccessLevel;
            }
        }

        public IEnumerable<DeviceConnectionInfo> DeviceConnectionInfos
        {
            get
            {
                return deviceConnectionInfos;
            }
        }
    }
}
