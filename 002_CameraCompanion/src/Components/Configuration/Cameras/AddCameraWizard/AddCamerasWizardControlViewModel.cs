/*
 * Sets up the add-cameras wizard as five fixed pages on the shared wizard base. It seeds the
 * shared result with the current site password, and on completion turns the collected cameras into
 * addable cameras and submits them. Three page factories receive this wizard's NavigateToNextPage,
 * so those pages can advance on their own. The hosting dialog sets IsUnloaded when it closes,
 * which stops the save.
 */
namespace CameraCompanion.Components.Configuration.Cameras.AddCameraWizard
{
    using System;
    using System.Linq;
    using System.Net;

    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using CameraCompanion.Components.SetupWizard;
    using CameraCompanion.Components.SetupWizard.AddCameras;
    using CameraCompanion.Components.SetupWizard.Finish;
    using CameraCompanion.Components.SetupWizard.ReadyToInstall;
    using CameraCompanion.Components.SetupWizard.StorageSetup;
    using CameraCompanion.Components.SetupWizard.TiltOrientationSelection;    
    using CameraCompanion.Properties;
    using CameraCompanion.SetupWizard.InstallCameras.Private;
    using global::Common.Help;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.Sites.Access.Password;
    using CameraCompanion.Cameras;

    public class AddCamerasWizardControlViewModel : WizardViewModelBase, IAddCamerasWizardControlViewModel
    {
        private readonly WizardExecuteActions executeActions;
        private readonly IAdminUserNameSetting adminUserNameSetting;
        private readonly IAddCameraService addCameraService;

        public AddCamerasWizardControlViewModel(
            WizardExecuteActions executeActions,
            IAddCamerasControlViewModel addCamerasControlViewModel,
            Func<Action, IStorageSetupControlViewModel> storageSetupControlViewModelProvider,
            Func<Action, ITiltOrientationControlViewModel> tiltOrientationControlViewModelProvider,
            IReadyToInstallControlViewModel readyToInstallControlViewModel,
            Func<Action, IFinishControlViewModel> finishControlViewModelProvider,
            IPasswordService passwordService,
            ICommandManagerService commandManagerService,
            IAdminUserNameSetting adminUserNameSetting,
            IAddCameraService addCameraService)
            : base(executeActions.CancelWizardAction, commandManagerService)
        {
            this.executeActions = executeActions;
            this.adminUserNameSetting = adminUserNameSetting;
            this.addCameraService = addCameraService;

            // A password equal to DefaultTelvonexPassword is flagged, so later pages can tell the
            // default is still in use.
            ConfigurationResult.Password = passwordService.Password;
            ConfigurationResult.IsDefaultPasswordUsed = passwordService.Password == DefaultCredentials.DefaultTelvonexPassword;

            // The order fixes the button texts. The ready-to-install page is next-to-last, so its
            // Next button reads Finish. Next on the finish page, labelled Close, is what runs
            // CompleteWizard.
            AddPages(
                addCamerasControlViewModel,
                storageSetupControlViewModelProvider(NavigateToNextPage),
                tiltOrientationControlViewModelProvider(NavigateToNextPage),
                readyToInstallControlViewModel,
                finishControlViewModelProvider(NavigateToNextPage));
        }

        /// <summary>
        /// Set from outside when the hosting dialog unloads. When true, SaveConfiguration adds
        /// nothing.
        /// </summary>
        public bool IsUnloaded { get; set; }

        public bool IsAnyCameraSuccessfullyAdded { get; private set; }

        public string ToolTip
        {
            get { return Resources.AddCameraWizard_ToolTip; }
        }

        public string NextButtonText
        {
            get
            {
                // Next-to-last is checked first. In this five-page wizard, the ready-to-install
                // page shows Finish, the finish page shows Close, and the others show Next.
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
            get
            {
                // The cast requires every page to implement IHelpSource; any other page would
                // throw InvalidCastException here.
                return ((IHelpSource)CurrentWizardPage).HelpId;
            }            
        }

        protected override void CompleteWizard()
        {
            Log.Info("ControlEvent - Saving configuration");
            // The configuration is saved before the completion action, which lets the owner close
            // the dialog.
            SaveConfiguration();
            executeActions.CompleteWizardAction();
        }

        private void SaveConfiguration()
        {
            Log.Info("ControlEvent - Save configuration");
            // The unloaded check means a closed dialog adds no cameras, and
            // IsAnyCameraSuccessfullyAdded stays false.
            if (IsUnloaded)
            {
                Log.Info("Wizard has already been closed, not adding cameras.");
                return;
            }

            // One credential, made from the admin user name setting and the wizard's password, is
            // shared by every added camera.
            var siteCredentials = new NetworkCredential(adminUserNameSetting.Value, ConfigurationResult.Password);

            var addableCameras = ConfigurationResult.AddedCameras
                .Select(camera => camera.ConvertToAddableCamera(siteCredentials))
                .ToList();

            // This is true whenever any cameras were submitted. It is set before the asynchronous
            // add runs, not from that call's outcome.
            IsAnyCameraSuccessfullyAdded = addableCameras.Any();

            // Not awaited, so the wizard completes at once while cameras are added in the
            // background.
            addCameraService.AddCamerasAndUpdateInternetSiteAsync(addableCameras).FailOnFaulted();
        }
    }
}
