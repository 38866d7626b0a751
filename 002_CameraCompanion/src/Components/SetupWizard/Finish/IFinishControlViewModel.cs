/*
 * Final wizard page contract listing the cameras that failed, plus an observable list of
 * installation progress steps that notifies the view when steps are added or removed.
 */
using CameraCompanion.Cameras;
using CameraCompanion.SetupWizard;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CameraCompanion.Components.SetupWizard.Finish
{
    public interface IFinishControlViewModel : IWizardPage
    {
        IList<WizardCamera> FailedCameras { get; }
        ObservableCollection<IProgressStep> InstallationSteps { get; }
    }
}
