/*
 * View model of the last wizard page: it lists the cameras that failed and an observable
 * collection of installation steps. A bound view follows items as they are added or removed.
 */
namespace CameraCompanion.SetupWizard.Finish
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;

    using Telvonex.UI.Mvvm;

    using Common.Help;

    internal interface IFinishControlViewModel : IWizardPage, IViewModelBase, INotifyPropertyChanged, IHelpSource
    {
        IList<WizardCamera> FailedCameras { get; }
        ObservableCollection<IProgressStep> InstallationSteps { get; }
    }
}
