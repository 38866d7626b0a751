/*
 * Hosts the add-cameras wizard inside a dialog with help support. It builds the wizard through a
 * factory and hands it the dialog's own cancel and complete callbacks. Those callbacks close the
 * dialog with a false or true result. Help follows the wizard's current page, and unloading the
 * dialog marks the wizard so that late callbacks and the save step do nothing.
 */
namespace CameraCompanion.Components.Configuration.Cameras.AddCameraWizard
{
    using System;
    using Telvonex.Core.Contracts;
    using Telvonex.Core.Logging;
    using Telvonex.UI.Mvvm;
    using global::Common.Help;
    using CameraCompanion.Components.SetupWizard;
    using CameraCompanion.SetupWizard;
    using CameraCompanion.Controls;

    public class AddCamerasDialogViewModel : HelpEnabledDialogViewModelBase, IAddCamerasDialogViewModel
    {
        private readonly IHelpService helpService;

        public AddCamerasDialogViewModel(
            Func<WizardExecuteActions, IAddCamerasWizardControlViewModel> addCamerasWizardProvider,
            IHelpService helpService) 
            : base(HelpId.AddCamerasPage, helpService)
        {
            addCamerasWizardProvider.RequiresNotNull("addCamerasWizardControlViewModelProvider");

            this.helpService = helpService;

            // Cancel and completion inside the wizard call back here, so they close this dialog
            // with a false or true result.
            var wizardExecuteActions = new WizardExecuteActions(CancelWizard, CompleteWizard);
            
            AddCamerasWizardControlViewModel = addCamerasWizardProvider(wizardExecuteActions);
        }

        public IAddCamerasWizardControlViewModel AddCamerasWizardControlViewModel
        {
            get
            {
                return Get<IAddCamerasWizardControlViewModel>();
            }

            private set
            {
                Set(value);
            }
        }

        public bool IsAnyCameraSuccessfullyAdded
        {
            get
            {
                // Only true when the wizard's save step has run with at least one camera.
                return AddCamerasWizardControlViewModel.IsAnyCameraSuccessfullyAdded;
            }
        }

        public override void OnUnloaded()
        {
            base.OnUnloaded();
            // Marks the wizard unloaded, so its save step adds nothing and the callbacks below
            // skip setting a result.
            AddCamerasWizardControlViewModel.IsUnloaded = true;
        }

        protected override void ShowHelp()
        {
            // Help comes from the page currently shown, which must implement IHelpSource; nothing
            // opens while no page is set.
            if (AddCamerasWizardControlViewModel.CurrentWizardPage != null)
            {
                Log.Info("ControlEvent - show help id: {0}", ((IHelpSource)AddCamerasWizardControlViewModel.CurrentWizardPage).HelpId);
                helpService.ShowHelp(this, ((IHelpSource)AddCamerasWizardControlViewModel.CurrentWizardPage).HelpId);
            }
        }

        private void CancelWizard()
        {
            // A dialog that is already unloaded is not given a result again.
            if (!AddCamerasWizardControlViewModel.IsUnloaded)
            {
                DialogResultCommand.Execute(false);
            }            
        }

        private void CompleteWizard()
        {
            if (!AddCamerasWizardControlViewModel.IsUnloaded)
            {
                DialogResultCommand.Execute(true);
            }    
        }
    }
}
