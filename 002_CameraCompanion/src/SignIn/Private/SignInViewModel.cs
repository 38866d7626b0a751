/*
 * Drives an embedded-browser OAuth sign-in: when loaded it requests temporary credentials, builds
 * the authorize page address and publishes it through Address for the view to display. The view
 * then reports browser events through the three commands; each navigation URI is checked for a
 * verifier, and when one is found the navigation is cancelled, the verifier is exchanged for token
 * credentials, those are stored, and the host is closed with true. A server or navigation failure
 * shows a message box and closes the host with false. The hasCanceledNavigation and isClosed flags
 * are shared by these paths so repeated events neither close the host twice nor show the browser
 * after a navigation was cancelled.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using Telvonex.Core.Contracts;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Telvonex.UI.UIDispatcher;
using Telvonex.Web;
using Telvonex.Web.OAuth;
using Common.Localization;
using Common.OS;
using Common.Settings;
using Resources = CameraCompanion.Properties.Resources;

namespace CameraCompanion.SignIn.Private
{
    using System.Security.Authentication;
    using OAuth;

    internal class SignInViewModel : ViewModelBase, ISignInViewModel
    {
        /// <summary>
        /// Placeholder {3} receives the product version and {4} the OS value, so current= carries
        /// the app version, not the OS.
        /// </summary>
        private const string AddressFormat = "{0}?client=acc&lang={1}&oauth_token={2}&current={3}&os={4}";

        /// <summary>
        /// Callback address sent with the temporary-credential request; it is the same for every
        /// sign-in.
        /// </summary>
        private static readonly Uri CallbackUrl = new Uri("http://www.vendor.example/");

        /// <summary>
        /// Must be a DialogViewModelBase or a WindowViewModelBase, because Close casts it to one of
        /// the two.
        /// </summary>
        private readonly IViewModelBase hostViewModel;
        private readonly bool storeAsRuntimeCredentials;
        private readonly bool isDeleting;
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
        private readonly System.Windows.Input.ICommand navigatingCommand;
        private readonly System.Windows.Input.ICommand errorNavigatingCommand;
        private readonly System.Windows.Input.ICommand loadCompletedCommand;

        /// <summary>
        /// Set once the navigation flow has ended, either by catching a verifier or by an error; it
        /// stops LoadCompleted from revealing the browser and ErrorNavigating from reporting again.
        /// </summary>
        private bool hasCanceledNavigation;
        /// <summary>
        /// True after OnUnloaded or Close; Close checks it so the host command runs only once, and
        /// ShowSignInPageAsync skips its message box when the view is already gone.
        /// </summary>
        private bool isClosed;
        /// <summary>
        /// Obtained in ShowSignInPageAsync and needed both for the token in the authorize address
        /// and for the later token exchange, so the verifier step only works after that call
        /// succeeded.
        /// </summary>
        private TemporaryCredentials temporaryCredentials;

        public SignInViewModel(SignInViewModelParameters parameters,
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

            // Computed once here and used by Close to pick the dialog-result command or the
            // window-close command.
            hasDialogParent = hostViewModel is DialogViewModelBase;
        }

        public Uri Address
        {
            get { return Get<Uri>(); }
            set { Set(value); }
        }

        public string HeaderText
        {
            get
            {
                return isDeleting
                    ? Resources.SignInDialog_HeaderDeleteInfo
                    : Resources.SignInDialog_HeaderInfo;
            }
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

        public System.Windows.Input.ICommand NavigatingCommand
        {
            get { return navigatingCommand; }
        }

        public System.Windows.Input.ICommand ErrorNavigatingCommand
        {
            get { return errorNavigatingCommand; }
        }

        public System.Windows.Input.ICommand LoadCompletedCommand
        {
            get { return loadCompletedCommand; }
        }

        private DialogViewModelBase ParentAsDialog
        {
            get { return (DialogViewModelBase)hostViewModel; }
        }

        private WindowViewModelBase ParentAsWindow
        {
            get { return (WindowViewModelBase)hostViewModel; }
        }

        /// <summary>
        /// Resets both flags so a view that is loaded again starts a fresh sign-in, with the
        /// progress view shown until the first page finishes loading.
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

        private enum ErrorMessageType
        {
            NoContact,
            BlockedContact
        }

        /// <summary>
        /// Only TelvonexWebException is caught; on it the host is closed with false, while the
        /// message box appears only if no earlier path has ended the flow and the view is still
        /// open.
        /// </summary>
        private async Task ShowSignInPageAsync()
        {
            try
            {
                Log.Info("Acquiring temporary credentials");

                var endpoint = await telvonexOAuthEndpointsService.GetTemporaryCredentialsEndpointAsync();
                temporaryCredentials =
                    await oAuthService.AcquireTemporaryCredentialsAsync(
                        endpoint,
                        clientCredentialsService.GetClientCredentials(),
                        CallbackUrl);

                // Setting Address is what lets the view start navigating; the address embeds the
                // temporary token just stored.
                Address = await GetTemporaryCredentialsAddressAsync();
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Could not get temporary credentials from server: {0}", e);

                if (!hasCanceledNavigation && !isClosed)
                {
                    hasCanceledNavigation = true;
                    ShowErrorMessage(IsBlockedContact(e)
                        ? ErrorMessageType.BlockedContact
                        : ErrorMessageType.NoContact);
                }

                Close(false);
            }
        }

        private async Task<Uri> GetTemporaryCredentialsAddressAsync()
        {
            var culture = CultureInfo.InvariantCulture;
            var endpoint = await telvonexOAuthEndpointsService.GetAuthorizeEndpointAsync();
            var lang = LanguageCodeHelper.GetFiveLetterLanguageCode(languageSetting.CurrentLanguage);
            var os = osVersion.Value;
            var productVersion = versionInfo.Value.ProductVersion;

            // InvariantCulture keeps the formatting of the values independent of the user's
            // regional settings.
            return new Uri(string.Format(culture, AddressFormat, endpoint, lang, temporaryCredentials.Token, productVersion, os));
        }

        private void ErrorNavigating(object obj)
        {
            if (!hasCanceledNavigation)
            {
                Log.Warn("Could not navigate to sign in pages.");

                hasCanceledNavigation = true;
                ShowErrorMessage(ErrorMessageType.NoContact);
                Close(false);
            }
        }

        private async Task NavigatingAsync(object navigatingData)
        {
            ShowProgress();

            var args = (NavigatingData)navigatingData;
            Log.Info("ControlEvent - Navigating to: {0}", args.Uri);

            var result = verifierParser.Parse(args.Uri);

            if (result.IsSuccessful)
            {
                // The flag is set before the asynchronous exchange so that a LoadCompleted or
                // ErrorNavigating raised meanwhile neither shows the browser nor reports an error.
                hasCanceledNavigation = true;
                // Cancelling stops the browser from loading the verifier-bearing address itself.
                args.CancelNavigate();

                await TryStoreTokenCredentialsAsync(result);
            }
        }

        private void LoadCompleted(object obj)
        {
            if (!hasCanceledNavigation)
            {
                ShowBrowser();
            }
        }

        /// <summary>
        /// Exchanges the verifier together with the temporary credentials for token credentials,
        /// stores them either for this run only or persistently as chosen by the parameters, then
        /// closes with true.
        /// </summary>
        private async Task TryStoreTokenCredentialsAsync(VerificationResult result)
        {
            try
            {
                Log.Info("Acquiring token credentials using verifier");

                var endpoint = await telvonexOAuthEndpointsService.GetTokenCredentialsEndpointAsync();
                var tokenCredentials =
                    await oAuthService.AcquireTokenCredentialsAsync(
                        endpoint,
                        clientCredentialsService.GetClientCredentials(),
                        temporaryCredentials,
                        result.Verifier);

                if (storeAsRuntimeCredentials)
                {
                    tokenCredentialsService.StoreRuntimeCredentials(tokenCredentials);
                }
                else
                {
                    tokenCredentialsService.StoreCredentials(tokenCredentials);
                }

                Close(true);
            }
            catch (TelvonexWebException e)
            {
                Log.Warn("Could not get token credentials from server: {0}", e);

                hasCanceledNavigation = true;
                ShowErrorMessage(IsBlockedContact(e)
                    ? ErrorMessageType.BlockedContact
                    : ErrorMessageType.NoContact);

                Close(false);
            }
            catch (COMException ce)
            {
                Log.Error("Unknown COMException, {0}", ce);
                ShowErrorMessage(ErrorMessageType.NoContact);
                Close(false);
            }
        }

        /// <summary>
        /// Blocked means the exception two levels down is an AuthenticationException; for example a
        /// web exception wrapping another exception that wraps an AuthenticationException yields
        /// true, while a missing or different inner exception yields false and the NoContact
        /// message is used.
        /// </summary>
        private static bool IsBlockedContact(TelvonexWebException e)
        {
            return e.InnerException?.InnerException != null &&
                   e.InnerException.InnerException is AuthenticationException;
        }

        /// <summary>
        /// These two visibility helpers keep exactly one of progress and browser visible.
        /// </summary>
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
        /// Dispatches the host's command to the UI thread with the given result; isClosed is set
        /// right after, so a second call returns early instead of closing again.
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

        /// <summary>
        /// Maps the error type to its resource text and shows an OK error box owned by this view
        /// model; any value outside the two enum members throws.
        /// </summary>
        private void ShowErrorMessage(ErrorMessageType errorMessageType)
        {
            string messageText;

            switch (errorMessageType)
            {
                case ErrorMessageType.NoContact:
                    messageText = Resources.SignInDialog_ErrorMessage;
                    break;
                case ErrorMessageType.BlockedContact:
                    messageText = Resources.SignInDialog_BlockedErrorMessage;
                    break;
                default:
                    throw Asserter.FailException("Unknown error message type: {0}", errorMessageType);
            }

            viewService.ShowMessageBox(
                this,
                messageText,
                Resources.SignInDialog_ErrorTitle,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}
