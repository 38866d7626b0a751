/*
 * Runs an OAuth sign-in inside an embedded browser view. On load it acquires temporary credentials
 * and builds the authorize page address. It then publishes that address through Address and shows
 * a progress indicator until the page loads. The view reports navigation, navigation errors and
 * completed loads through three commands. When a navigated URI yields a verifier, the navigation
 * is cancelled and the verifier is exchanged for token credentials, which are stored before the
 * host closes with true. Handled web failures show a message box and close with false. The shared
 * flags hasCanceledNavigation and isClosed keep these handlers from reporting an error or closing
 * twice after the flow has ended.
 */
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using CameraCompanion.Components.Localization;
using CameraCompanion.Properties;
using Core.Components.OS;
using Core.Components.Settings;
using Services.Components.InternetAccess.OAuth;


namespace CameraCompanion.Components.OAuth.Private
{
    internal class SignInViewModel : ViewModelBase, ISignInViewModel
    {
        /// <summary>
        /// Positional placeholders filled by GetTemporaryCredentialsAddressAsync: 0 authorize
        /// endpoint, 1 five-letter language code, 2 temporary token, 3 product version, 4 OS
        /// version.
        /// </summary>
        private const string AddressFormat = "{0}?client=acc&lang={1}&oauth_token={2}&current={3}&os={4}";

        /// <summary>
        /// Sent as the callback when acquiring temporary credentials; the verifier is later read by
        /// verifierParser from the URIs the browser navigates to.
        /// </summary>
        private static readonly Uri CallbackUrl = new Uri("http://www.vendor.example/");

        private readonly IViewModelBase hostViewModel;
        private readonly bool storeAsRuntimeCredentials;
        /// <summary>
        /// Only changes which header text is shown; the sign-in flow is the same either way.
        /// </summary>
        private readonly bool isDeleting;
        /// <summary>
        /// Computed once from the host's runtime type; Close uses it to pick DialogResultCommand or
        /// CloseCommand.
        /// </summary>
        private readonly bool hasDialogParent;
        private readonly IViewService viewService;
        private readonly IDispatcherService dispatcherService;
        private readonly IVerifierParser verifierParser;
        private readonly ITelvonexOAuthEndpointsService telvonexOAuthEndpointsService;
        private readonly IOAuthService oAuthService;
        private readonly IClientCredentialsService clientCredentialsService;
        private readonly ITokenCredentialsService tokenCredentialsService;
        private readonly IVersionInfo versionInfo;
        private readonly IOSVersion osVersion;
        private readonly ILanguageSetting languageSetting;
        private readonly ICommand navigatingCommand;
        private readonly ICommand errorNavigatingCommand;
        private readonly ICommand loadCompletedCommand;

        /// <summary>
        /// Set once the flow has taken over from the browser, either because a verifier was found
        /// or because an error was shown; it suppresses further error messages and keeps
        /// LoadCompleted from revealing the browser again.
        /// </summary>
        private bool hasCanceledNavigation;
        /// <summary>
        /// Set by OnUnloaded and by Close; it turns later Close calls into no-ops and stops
        /// ShowSignInPageAsync from showing an error for a view that is gone.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Filled by ShowSignInPageAsync and used twice: its token goes into the authorize address,
        /// and the whole object goes into the token exchange.
        /// </summary>
        private TemporaryCredentials temporaryCredentials;

        public SignInViewModel(
            SignInViewModelParameters parameters,
            IViewService viewService,
            IDispatcherService dispatcherService,
            IVerifierParser verifierParser,
            ITelvonexOAuthEndpointsService telvonexOAuthEndpointsService,
            IOAuthService oAuthService,
            IClientCredentialsService clientCredentialsService,
            ITokenCredentialsService tokenCredentialsService,
            IVersionInfo versionInfo,
            IOSVersion osVersion,
            ILanguageSetting languageSetting)
        {
            this.viewService = viewService;
            this.dispatcherService = dispatcherService;
            this.verifierParser = verifierParser;
            this.telvonexOAuthEndpointsService = telvonexOAuthEndpointsService;
            this.oAuthService = oAuthService;
            this.clientCredentialsService = clientCredentialsService;
            this.tokenCredentialsService = tokenCredentialsService;
            this.versionInfo = versionInfo;
            this.osVersion = osVersion;
            this.languageSetting = languageSetting;

            hostViewModel = parameters.HostViewModel;
            storeAsRuntimeCredentials = parameters.StoreAsRuntimeCredentials;
            isDeleting = parameters.IsDeleting;

            errorNavigatingCommand = new RelayCommand(ErrorNavigating);
            navigatingCommand = new RelayCommandAsync(NavigatingAsync);
            loadCompletedCommand = new RelayCommand(LoadCompleted);

            hasDialogParent = hostViewModel is DialogViewModelBase;
        }

        public Uri Address
        {
            get { return Get<Uri>(); }
            set { Set(value); }
        }

        public string HeaderText
        {
            get { return isDeleting ? Resources.SignInDialog_HeaderDeleteInfo : Resources.SignInDialog_HeaderInfo; }
        }

        public Visibility ProgressVisibility
        {
            get { return Get<Visibility>(); }
            private set { Set(value); }
        }

        public Visibility BrowserVisibility
        {
            get { return Get<Visibility>(); }
            private set { Set(value); }
        }

        public ICommand NavigatingCommand
        {
            get { return navigatingCommand; }
        }

        public ICommand ErrorNavigatingCommand
        {
            get { return errorNavigatingCommand; }
        }

        public ICommand LoadCompletedCommand
        {
            get { return loadCompletedCommand; }
        }

        private DialogViewModelBase ParentAsDialog
        {
            get { return (DialogViewModelBase) hostViewModel; }
        }

        private WindowViewModelBase ParentAsWindow
        {
            get { return (WindowViewModelBase) hostViewModel; }
        }

        /// <summary>
        /// Resets both flags so that a view loaded again starts a fresh flow, and shows progress
        /// until the first page finishes loading.
        /// </summary>
        public override async Task OnLoadedAsync()
        {
            isClosed = false;
            hasCanceledNavigation = false;
            ShowProgress();
            await ShowSignInPageAsync();
        }

        public override void OnUnloaded()
        {
            isClosed = true;
        }

        private async Task ShowSignInPageAsync()
        {
            try
            {
                Log.Info("Acquiring temporary credentials");

                var tempCredentialsEndpointAddress =
                    await telvonexOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync(CancellationToken.None);
                temporaryCredentials = await oAuthService.AcquireTemporaryCredentialsAsync(
                    tempCredentialsEndpointAddress,
                    clientCredentialsService.GetClientCredentials(),
                    CallbackUrl,
                    CancellationToken.None);

                // Assigning Address is what hands the sign-in page to the bound browser.
                Address = await GetTemporaryCredentialsAddressAsync();
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                // Skips the message if another handler already reported a problem or the view was
                // unloaded, so at most one box appears.
                if (!hasCanceledNavigation && !isClosed)
                {
                    hasCanceledNavigation = true;
                    ShowErrorMessage(IsBlockedContact(e));
                }

                Close(false);
            }
        }

        private async Task<Uri> GetTemporaryCredentialsAddressAsync()
        {
            // Invariant culture keeps the formatted values independent of the user's locale.
            var culture = CultureInfo.InvariantCulture;
            var format = AddressFormat;

            var args = new object[5];
            int count = 0;

            args[count++] = await telvonexOAuthEndpointsService.GetAuthorizeEndpointAsync(CancellationToken.None);
            args[count++] = languageSetting.CurrentLanguage.GetFiveLetterLanguageCode();
            args[count++] = temporaryCredentials.Token;
            args[count++] = versionInfo.Value.ProductVersion;
            args[count++] = osVersion.Value;

            var address = string.Format(culture, format, args);
            return new Uri(address);
        }

        /// <summary>
        /// Reacts only while the browser still owns the flow; once a verifier was found or an error
        /// was shown, later navigation failures are ignored.
        /// </summary>
        private void ErrorNavigating(object obj)
        {
            if (!hasCanceledNavigation)
            {
                Log.Warn("Could not navigate to sign in pages.");

                hasCanceledNavigation = true;
                ShowErrorMessage(false);
                Close(false);
            }
        }

        private async Task NavigatingAsync(object navigatingData)
        {
            // Every navigation hides the browser again, and LoadCompleted shows it once the page
            // has loaded.
            ShowProgress();

            var navigatingEvent = (NavigatingData)navigatingData;

            Log.Info("ControlEvent - Navigating to: {0}", navigatingEvent.Uri);

            var result = verifierParser.Parse(navigatingEvent.Uri);
            // The navigation is cancelled before the exchange so the browser does not load the
            // callback page. The flag also stops a later LoadCompleted or navigation error from
            // changing the view.
            if (result.IsSuccessful)
            {
                hasCanceledNavigation = true;
                navigatingEvent.CancelNavigate();
                await TryStoreTokenCredentialsAsync(result);
            }
        }

        /// <summary>
        /// Shows the browser after each completed load unless the flow has already moved on.
        /// </summary>
        private void LoadCompleted(object obj)
        {
            if (!hasCanceledNavigation)
            {
                ShowBrowser();
            }
        }

        private async Task TryStoreTokenCredentialsAsync(VerificationResult result)
        {
            try
            {
                Log.Info("Acquiring token credentials using verifier: {0}", result.Verifier);

                var tokenCredentialsEndpointAddress =
                    await telvonexOAuthEndpointsService.GetTokenCredentialsEndpointAsync(CancellationToken.None);

                var tokenCredentials = await oAuthService.AcquireTokenCredentialsAsync(
                    tokenCredentialsEndpointAddress,
                    clientCredentialsService.GetClientCredentials(),
                    temporaryCredentials,
                    result.Verifier,
                    CancellationToken.None);

                // The caller decides, through SignInViewModelParameters, whether the credentials
                // are stored as runtime credentials or through StoreCredentials.
                if (storeAsRuntimeCredentials)
                {
                    tokenCredentialsService.StoreRuntimeCredentials(tokenCredentials);
                }
                else
                {
                    tokenCredentialsService.StoreCredentials(tokenCredentials);
                }

                // The host closes with true only after the credentials have been stored.
                Close(true);
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Could not get token credentials from server: {0}", e);

                hasCanceledNavigation = true;

                ShowErrorMessage(IsBlockedContact(e));
                Close(false);
            }
            catch (COMException e)
            {
                Log.Error("Unknown COMException, {0}", e);

                ShowErrorMessage(false);
                Close(false);
            }
        }

        /// <summary>
        /// True when the web exception's inner exception itself wraps an AuthenticationException.
        /// For example, TelvonexWebException → X → AuthenticationException gives true, but an
        /// AuthenticationException sitting directly inside gives false.
        /// </summary>
        private static bool IsBlockedContact(TelvonexWebException e)
        {
            var innerException = e.InnerException != null ? e.InnerException.InnerException : null;
            return innerException is AuthenticationException;
        }

        private void ShowProgress()
        {
            BrowserVisibility = Visibility.Collapsed;
            ProgressVisibility = Visibility.Visible;
        }

        private void ShowBrowser()
        {
            ProgressVisibility = Visibility.Collapsed;
            BrowserVisibility = Visibility.Visible;
        }

        /// <summary>
        /// Acts at most once per load. The result is passed to the host's command through the
        /// dispatcher on the UI thread, and the host is treated as a window whenever it is not a
        /// dialog.
        /// </summary>
        private void Close(bool result)
        {
            if (isClosed)
            {
                return;
            }

            if (hasDialogParent)
            {
                dispatcherService.DispatchOnUIThread(() => ParentAsDialog.DialogResultCommand.Execute(result));
            }
            else
            {
                dispatcherService.DispatchOnUIThread(() => ParentAsWindow.CloseCommand.Execute(result));
            }
            isClosed = true;
        }

        private void ShowErrorMessage(bool isBlockedContact)
        {
            // The blocked-contact text is chosen only when IsBlockedContact matched the web
            // exception.
            var message = isBlockedContact
                ? Resources.SignInDialog_BlockedErrorMessage
                : Resources.SignInDialog_ErrorMessage;
            viewService.ShowMessageBox(this, message, Resources.SignInDialog_ErrorTitle, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
