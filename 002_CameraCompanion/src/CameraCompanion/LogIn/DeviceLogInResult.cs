/*
 * Immutable record of one device's log-in outcome: the connection info it applies to, the result
 * code, and the access level the user was granted. Two constructors set a pairing rule. The
 * three-argument form accepts any result and access level. The two-argument form is for failures
 * only and fills in Unknown for the access level.
 */
using Telvonex.Core.Contracts;
using CameraCompanion.Devices.DeviceConnection;
using CameraCompanion.Sites.Access.User;

namespace CameraCompanion.LogIn
{
    public class DeviceLogInResult
    {
        private readonly DeviceConnectionInfo deviceConnectionInfo;

        private readonly UserAccessLevel userAccessLevel;

        private readonly LogInResultForDevice logInResult;

        /// <summary>
        /// Connection info must not be null; the result and access level are stored as given,
        /// without checks.
        /// </summary>
        public DeviceLogInResult(DeviceConnectionInfo deviceConnectionInfo, LogInResultForDevice logInResult, UserAccessLevel userAccessLevel)
        {
            Parameter.RequiresNotNull(deviceConnectionInfo);
            this.deviceConnectionInfo = deviceConnectionInfo;
            this.logInResult = logInResult;
            this.userAccessLevel = userAccessLevel;
        }

        /// <summary>
        /// Chains to the full constructor first, so the null check on connection info runs before
        /// the Ok check. Passing Ok here fails the precondition, so an Ok result can only be built
        /// through the three-argument form with an explicit access level.
        /// </summary>
        public DeviceLogInResult(DeviceConnectionInfo deviceConnectionInfo, LogInResultForDevice logInResult) : this(deviceConnectionInfo, logInResult, UserAccessLevel.Unknown)
        {
            Parameter.Requires(logInResult != LogInResultForDevice.Ok);
        }

        public DeviceConnectionInfo DeviceConnectionInfo
        {
            get
            {
                return deviceConnectionInfo;
            }
        }

        public LogInResultForDevice LogInResult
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
    }
}
