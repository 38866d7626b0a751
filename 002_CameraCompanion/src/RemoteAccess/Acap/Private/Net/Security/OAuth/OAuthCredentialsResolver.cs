/*
 * Gets OAuth credentials for a device in two stages: it creates a unil user from the device
 * parameters, the client certificate and the stored token credentials, then signs the device in
 * with that user name and the device password. If no token credentials are stored, it throws
 * MissingCredentialsException before making any web call. Sign-in waits, tries once, waits again
 * and tries a second time. Web failures from user creation or from the last sign-in attempt are
 * logged and rethrown as RemoteAccessSetupException. The cancellation token flows through every
 * delay and call.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using Telvonex.Web.Unil;
using CameraCompanion.RemoteAccess.Private;
using CameraCompanion.SignIn.OAuth;
using OAuthCredentials = Telvonex.Web.OAuth.OAuthCredentials;

namespace CameraCompanion.RemoteAccess.Acap.Private.Net.Security.OAuth
{
    internal class OAuthCredentialsResolver : IOAuthCredentialsResolver
    {
        private readonly IUnilService unilService;
        private readonly IDeviceSignInService deviceSignInService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISignInDelay signInDelay;

        public OAuthCredentialsResolver(IUnilService unilService,
                                        IDeviceSignInService deviceSignInService,
                                        ITokenCredentialsService tokenCredentialsService,
                                        ISignInDelay signInDelay)
        {
            this.unilService = unilService;
            this.deviceSignInService = deviceSignInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.signInDelay = signInDelay;
        }

        public async Task<OAuthCredentials> GetOAuthCredentialsAsync(CreateUserParameters parameters, X509Certificate2 clientCertificate, CancellationToken ct)
        {
            Parameter.RequiresNotNull(parameters, nameof(parameters));
            Parameter.RequiresNotNull(clientCertificate, nameof(clientCertificate));

            // Checked up front so a missing credential store fails before any network traffic.
            if (!tokenCredentialsService.HasCredentials)
            {
                throw new MissingCredentialsException("Credentials could not be found");
            }

            UnilUser user;
            try
            {
                var tokenCredentials = tokenCredentialsService.GetCredentials();
                user = await unilService.CreateUnilUserAsync(parameters, clientCertificate, tokenCredentials, ct);
            }
            catch (TelvonexWebException ex)
            {
                // Only TelvonexWebException is logged and wrapped here; any other exception from
                // the credential lookup or user creation passes through unchanged.
                Log.Warn("Unable to create or sign in unil user for device {0}. {1}", parameters.SerialNumber, ex);
                throw new RemoteAccessSetupException("Unable to create or sign in unil user", ex);
            }

            return await SignInAsync(user, parameters, ct);
        }

        private async Task<OAuthCredentials> SignInAsync(UnilUser unilUser, CreateUserParameters parameters, CancellationToken ct)
        {
            // The wait comes before the first attempt as well; cancelling during it ends the call
            // through Task.Delay's cancellation exception.
            await Task.Delay(signInDelay.InitialDelay, ct);

            try
            {
                Log.Debug("Sign in device {0}, attempt 1", parameters.SerialNumber);

                return await deviceSignInService.SignInDeviceAsync(unilUser.UserName, parameters.Password, ct);
            }
            catch (TelvonexWebException)
            {
                // The first failure is only logged, not rethrown, so control falls through to the
                // retry below.
                Log.Debug("Unil user is probably not yet created for device {0}, trying again in {1} seconds", parameters.SerialNumber, signInDelay.RetryDelay.TotalSeconds);
            }

            // With SignInDelay's values, the second attempt starts at least 1 + 5 = 6 seconds
            // after the user was created, plus however long the first attempt took.
            await Task.Delay(signInDelay.RetryDelay, ct);

            try
            {
                Log.Debug("Sign in device {0}, attempt 2", parameters.SerialNumber);

                return await deviceSignInService.SignInDeviceAsync(unilUser.UserName, parameters.Password, ct);
            }
            catch (TelvonexWebException ex)
            {
                // Failing a second time ends the sign-in; there is no third attempt.
                Log.Warn("Unable to create or sign in unil user for device {0}. {1}", parameters.SerialNumber, ex);
                throw new RemoteAccessSetupException("Unable to create or sign in unil user", ex);
            }
        }
    }
}
