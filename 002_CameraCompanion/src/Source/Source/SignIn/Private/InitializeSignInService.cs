/*
 * Decides whether the user must sign in and runs the matching sign-in flow. SignInIfNeededAsync
 * first asks IsSignInRequiredAsync, which checks any stored token by length and then by a
 * site-list synchronization, and discards a token that fails either check. When sign-in is
 * required it opens the sign-in window; otherwise, if no credentials are stored and the
 * information setting is on, it shows a Yes/No information box that can lead to the modal dialog.
 * Both flows first request temporary credentials from the OAuth server and stop quietly if that
 * fails. After credentials appear, verification is repeated with delays until the new token is
 * accepted.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using CameraCompanion.Properties;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using CameraCompanion.SignIn.OAuth;
using Common.Settings;

namespace CameraCompanion.SignIn.Private
{
    internal class InitializeSignInService : IInitializeSignInService
    {
        /// <summary>
        /// A stored token with fewer characters than this is treated as invalid and discarded
        /// without a server round trip.
        /// </summary>
        private const int ValidOauthTokenLength = 32;
        /// <summary>
        /// After a failed first check, up to this many more checks run, so there are at most six
        /// verifications in all.
        /// </summary>
        private const int ReplicationRetryCount = 5;

        /// <summary>
        /// Used only before the first retry; the later retries use the long delay, giving 0.1 + 4 ×
        /// 1 = 4.1 seconds of waiting at most.
        /// </summary>
        private static readonly TimeSpan ShortReplicationDelay = TimeSpan.FromSeconds(0.1);
        private static readonly TimeSpan LongReplicationDelay = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Passed as the callback address when temporary credentials are requested in
        /// TryContactOauthServerAsync.
        /// </summary>
        private readonly Uri callbackUrl = new Uri("http://www.camera-vendor.example/");
        private readonly IOAuthService oAuthService;
        private readonly IClientCredentialsService clientCredentialsService;
        private readonly ISignInService signInService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly ISiteService siteService;
        private readonly IViewService viewService;
        private readonly ITelvonexOAuthEndpointsService telvonexOAuthEndpointsService;
        private readonly IInternetSiteSyncService internetSiteSyncService;
        /// <summary>
        /// Cleared after the first information attempt, even when the server could not be reached
        /// or the user answered No, so the box is offered at most once.
        /// </summary>
        private readonly IShowSolmeBexInformationSetting showSolmeBexInformationSetting;

        public InitializeSignInService(IOAuthService oAuthService, IClientCredentialsService clientCredentialsService, 
            ISignInService signInService, ITokenCredentialsService tokenCredentialsService, ISiteService siteService, 
            IViewService viewService, ITelvonexOAuthEndpointsService telvonexOAuthEndpointsService, 
            IInternetSiteSyncService internetSiteSyncService, IShowSolmeBexInformationSetting showSolmeBexInformationSetting)
        {
            this.oAuthService = oAuthService;
            this.clientCredentialsService = clientCredentialsService;
            this.signInService = signInService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.siteService = siteService;
            this.viewService = viewService;
            this.telvonexOAuthEndpointsService = telvonexOAuthEndpointsService;
            this.internetSiteSyncService = internetSiteSyncService;
            this.showSolmeBexInformationSetting = showSolmeBexInformationSetting;
        }

        /// <summary>
        /// The else branch runs only when sign-in is not required and no credentials are stored,
        /// which means the site list holds at least one site that is not an internet site.
        /// </summary>
        public async Task SignInIfNeededAsync(IViewModelBase owner)
        {
            Parameter.RequiresNotNull(owner);

            if (await IsSignInRequiredAsync())
            {
                Log.Info("Try sign in");

                await TrySignInAsync(owner);

                // Sign-in can be cancelled or fail, so credentials are checked again before
                // waiting on the new token.
                if (tokenCredentialsService.HasCredentials)
                    // If credentials are acquired, wait for potential replication before continuing
                    await WaitForOauthTokenReplicationAsync();
            }
            else if (!tokenCredentialsService.HasCredentials && showSolmeBexInformationSetting.Value)
            {
                Log.Info("Show sign in information");

                await ShowInformationTrySignInAsync(owner);

                showSolmeBexInformationSetting.Value = false;

                if (tokenCredentialsService.HasCredentials)
                    // If credentials are acquired, wait for potential replication before continuing
                    await WaitForOauthTokenReplicationAsync();
            }
        }

        /// <summary>
        /// With no credentials, sign-in is required when the site list is empty or holds only
        /// internet sites. All is also true on an empty list. For example, a list of one local site
        /// and one internet site returns false.
        /// </summary>
        private async Task<bool> IsSignInRequiredAsync()
        {
            if (!tokenCredentialsService.HasCredentials)
            {
                bool hasSites = siteService.Sites.Any();
                bool hasOnlyInternetSites = siteService.Sites.All(s => s.IsInternetSite);

                return !hasSites || hasOnlyInternetSites;
            }

            // This cheap length check runs before the network verification, so a short token is
            // never sent to the server.
            if (tokenCredentialsService.GetCredentials().Token.Length < ValidOauthTokenLength)
            {
                Log.Info("Token credentials not valid, ask for new credentials");

                tokenCredentialsService.RemoveCredentials();
                return true;
            }

            // Removing the rejected token makes HasCredentials false, which lets the caller's
            // later checks see that sign-in is still outstanding.
            if (!await VerifyTokenCredentialsAsync())
            {
                Log.Info("Token credentials not valid, ask for new credentials");

                tokenCredentialsService.RemoveCredentials();
                return true;
            }

            return false;
        }

        /// <summary>
        /// A newly issued token may not be accepted at once. The method returns on the first
        /// successful verification. If every retry fails it only logs an error and does not throw,
        /// so the caller goes on.
        /// </summary>
        private async Task WaitForOauthTokenReplicationAsync()
        {
            if (await VerifyTokenCredentialsAsync())
                return;

            for (var i = 0; i < ReplicationRetryCount; i++)
            {
                var delay = i == 0 ? ShortReplicationDelay : LongReplicationDelay;

                Log.Info("Could not verify token credentials, probably not replicated yet. Retrying in {0}", delay);

                await Task.Delay(delay);

                if (await VerifyTokenCredentialsAsync())
                    return;
            }

            Log.Error("Could not verify token credentials, probably an issue with replication");
        }

        /// <summary>
        /// Synchronizing the internet site list serves as the probe. Only
        /// InvalidCredentialsWebException counts as a rejection. Any other TelvonexWebException is
        /// logged and the method returns true, so a network failure does not discard a stored
        /// token.
        /// </summary>
        private async Task<bool> VerifyTokenCredentialsAsync()
        {
            try
            {
                Log.Info("Verifying token credentials");

                await internetSiteSyncService.SynchronizeSiteListAsync(CancellationToken.None);
            }
            catch (InvalidCredentialsWebException ex)
            {
                Log.Debug("The token credentials are invalid: {0}", ex);
                return false;
            }
            catch (TelvonexWebException ex)
            {
                Log.Warn("An error occurred with the request to SolmeBex. {0}", ex);
            }

            return true;
        }

        /// <summary>
        /// The server is contacted before the information box is shown, so nothing is offered while
        /// it is unreachable. Answering Yes opens the modal dialog; its result is ignored, and the
        /// caller reads HasCredentials instead.
        /// </summary>
        private async Task ShowInformationTrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync())
                return;

            if (ShowSolmeBexInformation(owner) == MessageBoxResult.Yes)
            {
                try
                {
                    signInService.SignIn(owner);
                }
                catch (TelvonexWebException ex)
                {
                    Log.Warn("Could not sign in: {0}", ex);
                }
            }
        }

        /// <summary>
        /// Opens the non-modal sign-in window and awaits the task returned for it. Exceptions other
        /// than TelvonexWebException propagate to the caller.
        /// </summary>
        private async Task TrySignInAsync(IViewModelBase owner)
        {
            if (!await TryContactOauthServerAsync())
                return;

            try
            {
                await signInService.SignInAsync(owner);
            }
            catch (TelvonexWebException ex)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", ex);
            }
        }

        /// <summary>
        /// Acquiring temporary credentials here only checks that the OAuth server answers; the
        /// credentials themselves are not kept. Returns false on TelvonexWebException; other
        /// exceptions propagate.
        /// </summary>
        private async Task<bool> TryContactOauthServerAsync()
        {
            try
            {
                var requestTokenEndpoint = await telvonexOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(CancellationToken.None);
                await oAuthService.AcquireTemporaryCredentialsAsync(requestTokenEndpoint, clientCredentialsService.GetClientCredentials(), callbackUrl, CancellationToken.None);

                return true;
            }
            catch (TelvonexWebException ex)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", ex);

                return false;
            }
        }

        /// <summary>
        /// Regex.Unescape turns escape sequences stored in the resource text, such as \n, into real
        /// characters before display.
        /// </summary>
        private MessageBoxResult ShowSolmeBexInformation(IViewModelBase owner)
        {
            return viewService.ShowMessageBox(owner, System.Text.RegularExpressions.Regex.Unescape(Resources.SignInService_SolmeBexInformationMessage), Resources.SignInService_SolmeBexInformationTitle, MessageBoxButton.YesNo, MessageBoxImage.Information);
        }
    }
}
