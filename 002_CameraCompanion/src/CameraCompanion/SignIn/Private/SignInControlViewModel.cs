/*
 * Runs the sign-in start-up work when the control loads and chooses which page to show first. A
 * thread-pool task signs in if needed, starts a separate background download of internet cameras,
 * and then routes to the log-in page or the get-started page. The route depends on whether the
 * site service already lists any sites.
 */
using System.Linq;
using System.Threading.Tasks;
using Telvonex.Core.Logging;
using CameraCompanion.ApplicationWindow;
using CameraCompanion.Sites;
using CameraCompanion.Sites.InternetSites;
using Telvonex.UI.Mvvm;
using Common.Help;

namespace CameraCompanion.SignIn.Private
{
    internal class SignInControlViewModel : ViewModelBase, ISignInControlViewModel
    {
        private readonly SignInExecuteActions signInExecuteActions;
        private readonly IInitializeSignInService initializeSignInService;
        private readonly ISiteService siteService;
        private readonly IInternetCameraDownloadService internetCameraDownloadService;

        public SignInControlViewModel(SignInExecuteActions signInExecuteActions,
            IInitializeSignInService initializeSignInService,
            ISiteService siteService,
            IInternetCameraDownloadService internetCameraDownloadService)
        {
            this.signInExecuteActions = signInExecuteActions;
            this.initializeSignInService = initializeSignInService;
            this.siteService = siteService;
            this.internetCameraDownloadService = internetCameraDownloadService;
        }

        public HelpId HelpId => HelpId.SolmeBexAccount;

        public override async Task OnLoadedAsync()
        {
            // The whole sequence runs off the calling thread, and OnLoadedAsync completes only
            // after the page choice has been made.
            await Task.Run(async () =>
            {
                // Sign-in is awaited first, so the download and the page choice only start after
                // it finishes.
                await initializeSignInService.SignInIfNeededAsync(this);
                SynchronizeSitesInBackground();
                ShowCorrectStartPage();
            });
        }

        private void SynchronizeSitesInBackground()
        {
            Log.Info("Starting Internet camera download from SolmeBex");
            // The download is not awaited, so the page choice below goes ahead without waiting for
            // the download to finish.
            Task.Run(() => internetCameraDownloadService.DownloadAsync()).FailOnFaulted();
        }

        private void ShowCorrectStartPage()
        {
            // Reads the sites known at this moment; an empty list sends the user to get-started,
            // and any site sends them to log-in.
            if (siteService.Sites.Any())
            {
                Log.Info("Has sites show log in");
                signInExecuteActions.ShowLogInAction();
            }
            else
            {
                Log.Info("No sites show get started");
                signInExecuteActions.ShowGetStartedAction();
            }
        }
    }
}
