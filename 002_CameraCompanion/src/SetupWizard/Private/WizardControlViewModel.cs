/*
 * Runs a wizard of seven pages, added in order, and creates a site from what they gather when it
 * completes. The constructor gives the base the sign-in action as the way out and registers the
 * pages. Three of the pages are built by providers that are handed NavigateToNextPage, so they can
 * move the wizard on themselves. The next-button text and the help id follow the page shown.
 * CompleteWizard reads ConfigurationResult to build the site's credentials and cameras, then shows
 * the main window.
 */
using System;
using System.Linq;
using System.Net;
using Telvonex.Core.Logging;
using Telvonex.UI.Mvvm;
using Common.Help;
using CameraCompanion.Components.SetupWizard;
using CameraCompanion.Components.SetupWizard.AddCameras;
using CameraCompanion.Components.SetupWizard.ConnectCameras;
using CameraCompanion.Components.SetupWizard.CreateSite;
using CameraCompanion.Components.SetupWizard.Finish;
using CameraCompanion.Components.SetupWizard.ReadyToInstall;
using CameraCompanion.Components.SetupWizard.StorageSetup;
using CameraCompanion.Components.SetupWizard.TiltOrientationSelection;
using CameraCompanion.Properties;
using CameraCompanion.SetupWizard.InstallCameras.Private;
using CameraCompanion.Sites;

namespace CameraCompanion.SetupWizard.Private
{
    /// <summary>
    /// The first-run wizard, shown after the get-started or log-in page when a new site is made: it creates the site with
    /// the cameras chosen and installed. Cancel (or Back on the first page) returns to the sign-in page; the end shows the workspace.
    /// </summary>
    internal class WizardControlViewModel : WizardViewModelBase, IWizardControlViewModel
    {
        /// <summary>
        /// Holds the action that shows the main window once the site is created; its sign-in action
        /// goes to the base.
        /// </summary>
        private readonly WizardExecuteActions executeActions;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly ICreateSiteService createSiteService;

        public WizardControlViewModel(
            WizardExecuteActions executeActions,
            ICreateSiteControlViewModel createSiteControlViewModel,
            IConnectCamerasControlViewModel connectCamerasControlViewModel,
            IAddCamerasControlViewModel addCamerasControlViewModel,
            Func<Action, IStorageSetupControlViewModel> storageSetupControlViewModelProvider,
            Func<Action, ITiltOrientationControlViewModel> tiltOrientationControlViewModelProvider,
            IReadyToInstallControlViewModel readyToInstallControlViewModel,
            Func<Action, IFinishControlViewModel> finishControlViewModelProvider,
            ICommandManagerService commandManagerService,
            IAdminUserNameSetting adminUserNameSetting,
            ICreateSiteService createSiteService)
            : base(executeActions.ShowSignInPageAction, commandManagerService)
        {
            this.executeActions = executeActions;
            this.adminUserNameSetting = adminUserNameSetting;
            this.createSiteService = createSiteService;

            // The order of the arguments is the order the pages are shown. The storage, tilt and
            // finish pages get NavigateToNextPage so they can advance without the Next button.
            AddPages(
                createSiteControlViewModel,
                connectCamerasControlViewModel,
                addCamerasControlViewModel,
                storageSetupControlViewModelProvider(NavigateToNextPage),
                tiltOrientationControlViewModelProvider(NavigateToNextPage),
                readyToInstallControlViewModel,
                finishControlViewModelProvider(NavigateToNextPage));
        }

        public string NextButtonText
        {
            get
            {
                // In the order added, the next-to-last page is the ready-to-install page and reads
                // Finish, and the last page reads Close. Every other page reads Next.
                if (IsShowingNextToLastPage)
                {
                    return Resources.WizardControlViewModel_NextButtonText_Finish;
                }

                if (IsShowingLastPage)
                {
                    return Resources.WizardControlViewModel_NextButtonText_Close;
                }

                return Resources.WizardControlViewModel_NextButtonText_Next;
            }
        }

        public HelpId HelpId
        {
            // Each page supplies its own help topic, so this changes as the wizard moves.
            get { return CurrentWizardPage.HelpId; }
        }

        protected override void CompleteWizard()
        {
            Log.Info("ControlEvent - Creating site {0}", ConfigurationResult.SiteName);

            // Every added camera gets these same credentials: the admin user name from the setting
            // and the password chosen in the wizard.
            var siteCredentials = new NetworkCredential(adminUserNameSetting.Value, ConfigurationResult.Password);
            var addableCameras = ConfigurationResult.AddedCameras
                .Select(camera => camera.ConvertToAddableCamera(siteCredentials))
                .ToList();

            // ShowMainWindowAction runs only after CreateSite returns. If CreateSite throws, the
            // main window is not shown.
            createSiteService.CreateSite(ConfigurationResult.SiteName, ConfigurationResult.Password, addableCameras);
            executeActions.ShowMainWindowAction();
        }
    }
}
